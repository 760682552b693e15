/*
 * Runs a brick-punching game in three modes chosen by gameType: Tap, where rapid clicks raise the
 * player; Fit, where a moving player must stop inside a white target; and the default, where a
 * moving line must stop between a min and a max line. Start restores saved progress, sets up the
 * mode's visuals, builds the bricks and places the target lines, then starts a countdown or the
 * movement sequences. A click (or the Tap clock running out) goes through MakePlay and
 * checkIfIsInsideRange to RightPunch, TooWeakPunch or TooStrongPunch. A right punch advances the
 * level through levelClear, and a failed one opens the end screen. The canPlay flag gates input
 * between these steps, and hitDelay, set by the punch outcome, controls the pause on each brick
 * collision.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.UI;
using Random=UnityEngine.Random;
using Facebook.Unity;

public class GameController : MonoBehaviour {
    public GameType gameType;
    public bool updateGameData;
    public GameObject player;
    private Transform playerLine; //The top transform of the player, used to move the colliders
    public GameObject maxLine;
    public GameObject minLine;
    public GameObject hands;
    private List<GameObject> brickList;
    private Sequence currentAnim;
    private Sequence currentAnimWhite;
    public int currentWorld;
    public Text currentWorldText;
    public GameObject overlayBG;
    public float initialSpread;
    public GameObject bricksPrefab;
    private int currentScore;
    private int highScore;
    public Text currentScoreText;
    public Text highScoreText;
    public GameObject endGameScreen;
    private bool canPlay;
    private Color lineColor;
    public GameObject pointsText;
    public GameObject particles;
    /// <summary>
    /// Level within the current world, from 1 to 6; level n builds n pieces, and passing 6
    /// completes the world.
    /// </summary>
    private int currentLevel = 1;
    /// <summary>
    /// Level counted across all worlds; it filters movement routines by their min and max level and
    /// decides hard mode.
    /// </summary>
    private int totalLevel = 1;
    private int maxLevel = 1;
    /// <summary>
    /// Base height of the brick stack; each piece is stacked above this value.
    /// </summary>
    public float lastBrickY = -6.4f;
    /// <summary>
    /// Saved best level at startup; hard mode starts once totalLevel is more than 2 above it.
    /// </summary>
    private int maxLevelStart = 1;
    /// <summary>
    /// Horizontal spacing between levels: level n's bricks sit at x = (n - 1) * xOffset, and the
    /// camera moves there.
    /// </summary>
    private float xOffset = 10f;
    public GameObject greenArea;
    public float minSpread = 0.3f;
    public Color[] barColors;
    public float okHitDelay = 0.1f;
    public float strongHitDelay = 0.05f;
    public float weakHitDelay = 0.2f;
    public bool needShowTutorial = true;
    private bool hardMode;
    public GameObject tutorial;
    public GameObject tutorialFit;
    public GameObject tutorialTap;
    public float hardModeSpeed = 2f;
    public float hardModeSpreadRatio = 2f;
    public GameObject whitePunch;
    public float fitOffset = 1.3f;
    public GameObject strenghBar;
    public GameObject  bars;
    public GameObject lines;
    private bool canPlayHighscoreSound = true;
    public MovementRotines normalRotines;
    public MovementRotines punchFitRotines;
    public GameObject countDown;
    public GameObject clock;
    public int timeToTap = 5;
    public bool resetMaxLevel;
    public Image redFill; 
    public float tapLoseRatio = 0.01f;

    public float tapPowerRatio = 0.1f;

    private Sound clockTick;
    private int firstWorld;
    /// <summary>
    /// The five ratios below are copied from the world's BlockTypes entry in createBricks and drive
    /// calcMinMaxLines and the Tap decay.
    /// </summary>
    private float lineUPratio; 
    private float lineNarrowRatio; 
    private float tapUpBase; 
    private float tapUpRatio; 
    private float tapDownRatio;

    public bool autoWin;
    /// <summary>
    /// Player height in the previous frame, compared in Update to detect downward movement.
    /// </summary>
    private float lastY;
    /// <summary>
    /// Set while the tutorial pulse tween runs, so Update does not start a new pulse every frame.
    /// </summary>
    private bool enteredGreenArea;
    /// <summary>
    /// Tap-mode lift above the start height: each click adds to it, and it decays every frame.
    /// </summary>
    private float tapPower;
    /// <summary>
    /// How long the player's tweens pause on each brick hit; set by the punch outcome before any
    /// brick is reached.
    /// </summary>
    private float hitDelay;
    private bool newHighscore;
    /// <summary>
    /// Bricks broken since the last points label; showPoints prints it and then clears it.
    /// </summary>
    private int breakCount;
    private Sprite curBreakSprite;

    // Use this for initialization
    void Start() {
        // The per-frame tap decay in Update assumes a steady frame rate, so the rate is pinned
        // here.
        Application.targetFrameRate = 60;
        playerLine = player.transform.GetChild(0);
        lineColor = playerLine.GetComponent<SpriteRenderer>().color;
        highScore = PlayerPrefs.GetInt("highscore", 0);
        maxLevel = PlayerPrefs.GetInt("MaxLevel", 1);

        // Only Tap mode resumes the saved world, total level and score; the other modes start from
        // world 0.
        if (isTapTap()){
            currentWorld = PlayerPrefs.GetInt("LastWorld", 0);
            totalLevel = PlayerPrefs.GetInt("LastTotalLevel", 1);
            currentScore = PlayerPrefs.GetInt("LastScore", 0);
        }
        
        // Taken before any reset or play, so hard mode is measured against the best level at
        // launch.
        maxLevelStart = maxLevel;
        if (updateGameData) {
            setGameInfo();
        }

        // A forced test routine in either set skips the tutorial and allows clicks at once;
        // otherwise canPlay stays false, and the first punch can only come through the tutorial.
        if (normalRotines.testRoutine != -1 || punchFitRotines.testRoutine != -1) {
            needShowTutorial = false;
            canPlay = true;
        }

        if (isTapTap()) {
            playerLine.gameObject.SetActive(true);
            lines.SetActive(true);
            bars.SetActive(false);
            strenghBar.SetActive(true);
            whitePunch.SetActive(false);
            maxLine.SetActive(false);
            clock.SetActive(true);
            canPlay = false;
            if (currentWorld == 0) {
                tutorialTap.SetActive(true);
                // Pulses the two hint children forever; SetUpdate(true) keeps them running
                // independently of Time.timeScale.
                for (int i = 0; i < 2; i++) {
                    tutorialTap.transform.GetChild(i).DOScale(new Vector3(-.05f, -.05f, .1f), .08f).SetDelay(.1f * i).SetLoops(-1, LoopType.Yoyo).SetRelative().SetUpdate(true);
                }
            } else {
                tutorialTap.SetActive(false);
            }
        } else if (isPunchFit()) {
            playerLine.gameObject.SetActive(false);
            lines.SetActive(false);
            bars.SetActive(false);
            whitePunch.SetActive(true);
            clock.SetActive(false);
        } else {
            playerLine.gameObject.SetActive(true);
            lines.SetActive(true);
            bars.SetActive(true);
            whitePunch.SetActive(false);
            clock.SetActive(false);
        }

        // Wipes both the saved and the in-memory progress, overriding the values restored above.
        if (resetMaxLevel) {
            highScore = 0;
            PlayerPrefs.SetInt("highscore", 0);
            maxLevel = 1;
            maxLevelStart = 1;
            PlayerPrefs.SetInt("MaxLevel", 1);
            PlayerPrefs.SetInt("LastWorld", 0);
            PlayerPrefs.SetInt("LastTotalLevel", 1);
            PlayerPrefs.SetInt("LastScore", 0);
            currentScore = 0;
            totalLevel = 1;
            currentWorld = 0;
        }

        // Remembered so that createBricks adds its two extra base bricks only in the world the
        // session began in.
        firstWorld = currentWorld;
        // currentLevel is 1 here, so the first level has a single piece.
        createBricks(currentLevel);
        // Snaps the lines into place immediately instead of tweening them.
        calcMinMaxLines(true);
        player.transform.position = new Vector3(player.transform.position.x, MovementRotine.initPos, player.transform.position.z);
        // After 1.2 s, Tap mode counts down from 3 before allowing input; the other modes start
        // both movement sequences at once.
        DOVirtual.DelayedCall(1.2f, delegate {
            if (isTapTap()) {
                StartCoroutine(CountDown(3));
            } else {
                currentAnim = doAnimation(normalRotines, currentAnim);
                currentAnimWhite = doAnimation(punchFitRotines, currentAnimWhite);   
            }
        });
    }

    /// <summary>
    /// Drains the red clock fill from its current amount to 0 over timeToTap seconds; when it
    /// empties, the tick sound stops and MakePlay forces a punch at whatever height the taps
    /// reached.
    /// </summary>
    private void doClock() {
        redFill.DOFillAmount(0, timeToTap).OnStart(delegate {
            clockTick = SoundMananger.instance.Play("ClockTick",1f);
        }).OnComplete(delegate {
            clockTick.source.Stop();
            SoundMananger.instance.Play("ClockEnd");
            MakePlay();
        });
    }

    private void setGameInfo() {
        GameData gameData = GameDataManager.instance.data[(int)gameType];
        Debug.Log(gameData.gameName);
    }

    /// <summary>
    /// Recursive coroutine: each step shows the number for 0.5 s and starts the next step with
    /// count - 1; at zero it shows GO! and, when that tween starts, enables input and starts the
    /// clock.
    /// </summary>
    IEnumerator CountDown(int count) {
        if (count > 0) {
            //Count down
            countDown.SetActive(true);
            SoundMananger.instance.Play("ButtonPress", 2f);
            countDown.GetComponent<Text>().text = "" + count;
            countDown.transform.DOScale(new Vector3(4f, 4f, 4f), .25f).SetLoops(2, LoopType.Yoyo);
            yield return new WaitForSeconds(.5f);
            StartCoroutine(CountDown(count - 1));
        } else {
            //GO!
            countDown.GetComponent<Text>().text = "GO!";
            countDown.transform.DOScale(new Vector3(4f, 4f, 4f), .5f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate {
                countDown.SetActive(false);
            }).OnStart(delegate {
                canPlay = true;
                doClock();
            });
        }
    }

    /// <summary>
    /// Picks a random routine and keeps only one whose level range contains totalLevel (-1 means
    /// unbounded); otherwise it retries by recursion, so at least one routine must fit. The random
    /// index is used in both the animations and the rotines lists, so their order must match.
    /// </summary>
    private Sequence doAnimation(MovementRotines routines, Sequence anim) {
        player.transform.position = new Vector3(player.transform.position.x, MovementRotine.initPos, player.transform.position.z);
        List<Sequence> animations = routines.animations;
        int index = UnityEngine.Random.Range(0, animations.Count);
        MovementRotine rotine = routines.rotines[index];
        Debug.Log(totalLevel + " / " + rotine.minLevel + " / " + rotine.maxLevel);
        if ((totalLevel >= rotine.minLevel || rotine.minLevel == -1) && (totalLevel <= rotine.maxLevel || rotine.maxLevel == -1)) {
            //The animation was okay for this level!
            if (routines.testRoutine != -1) {
                index = routines.testRoutine;
            }
            anim = animations[index];
            // Rewinding restarts the reused sequence from its beginning; in hard mode it also
            // plays hardModeSpeed times faster.
            anim.Rewind();
            if (hardMode) {
                Debug.Log("HARD MODE");
                anim.timeScale = hardModeSpeed;  
            }
            anim.Play();
            enteredGreenArea = false;
            return anim;
        } else {
            //This animation was not okay, so recall this function again!
            return doAnimation(routines, anim);
        }
    }

    /// <summary>
    /// Builds the stack for one level at x = (numBricks - 1) * xOffset. It also loads the world's
    /// break sprite and its Tap tuning values, and records the ratios that calcMinMaxLines
    /// multiplies by the piece count.
    /// </summary>
    private void createBricks(int numBricks) {
        brickList = new List<GameObject>();
        GameObject clone;
        float lastY = 0;
        lineUPratio = 0;
        lineNarrowRatio = 0;
        if (currentWorld == firstWorld) {
            for (int i = 0; i < 2; i++) {
                // These two base bricks are not added to brickList, so they do not count toward
                // the line ratios and removeAllFragments does not destroy them.
                clone = Instantiate(bricksPrefab, new Vector3((numBricks - 1) * xOffset, lastBrickY + .3f * i), new Quaternion());
            }
        }
        // Worlds cycle through the block types: with 5 types, world 7 uses type 2.
        int index = (currentWorld) % BlockTypes.instance.blocks.Length;
        curBreakSprite = BlockTypes.instance.noBricks[index].prefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        particles.GetComponentsInChildren<ParticleSystem>()[0].textureSheetAnimation.SetSprite(0, curBreakSprite);
        particles.GetComponentsInChildren<ParticleSystem>()[1].textureSheetAnimation.SetSprite(0, curBreakSprite);
        tapUpBase = BlockTypes.instance.blocks[index].tapUpBase;
        tapUpRatio = BlockTypes.instance.blocks[index].tapUpRatio;
        tapDownRatio = BlockTypes.instance.blocks[index].tapDownRatio;
        for (int i = 0; i < numBricks; i++) {
            //Get prefab and height
            float height ;
            GameObject toInstantiate = null;
            // Even indices get a solid block (0.69 high) and odd ones get a gap piece (0.3 high);
            // a 6-piece level has only its first piece solid. For example, 3 pieces give block,
            // gap, block.
            if (i % 2 == 0 && !(numBricks == 6 && i > 0)) {
                toInstantiate = BlockTypes.instance.blocks[index].prefab;
                height = .69f;
                lineUPratio = BlockTypes.instance.blocks[index].ratio;
            } else {
                toInstantiate = BlockTypes.instance.noBricks[index].prefab;
                height = .3f;
                lineNarrowRatio = BlockTypes.instance.noBricks[index].ratio;
                //Hardmode!
                if (totalLevel > maxLevelStart + 2) {
                    hardMode = true;
                    lineNarrowRatio *= hardModeSpreadRatio;
                }
            }
            //Instantiate
            lastY += height;
            clone = Instantiate(toInstantiate, new Vector3((numBricks - 1) * xOffset, lastBrickY + lastY, 0), new Quaternion());
            brickList.Add(clone);
        }
    }

    // Update is called once per frame
    void Update() {
        //Play

        if (gameType == GameType.Tap && canPlay) {
            // Decay runs every frame, so with tapPowerRatio 0.1, ten quick taps lift the player by
            // about 1 minus what has drained meanwhile.
            tapPower = Mathf.Max(0, tapPower - tapLoseRatio * tapDownRatio);
            if (Input.GetMouseButtonDown(0) && canPlay) {
                if (tapPower == 0) {
                    SoundMananger.instance.Play("BreathIn");
                }
                tapPower += tapPowerRatio;
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                createTextLabel("UP", new Vector3(pos.x, pos.y, 9));
            }
            // The lift is capped at MovementRotine.finalPos, however much tapPower builds up.
            player.transform.position = new Vector3(player.transform.position.x, Mathf.Min(MovementRotine.initPos + tapPower, MovementRotine.finalPos), player.transform.position.z);
        } else if (Input.GetMouseButtonDown(0) && canPlay) {
            MakePlay();
        }

        //Tutorial
        if (isInTutorialPosition() && needShowTutorial && !isTapTap()) {
            if (!enteredGreenArea) {
                // SetUpdate(true) lets this pulse run while Time.timeScale is 0.
                playerLine.transform.DOScale(new Vector3(0.2f, 0.2f, .1f), .12f).SetLoops(2, LoopType.Yoyo).SetRelative().SetUpdate(true)
                .OnComplete(delegate {
                    enteredGreenArea = false;
                });
                 enteredGreenArea = true;
            }

            if (isPunchFit()) {
                tutorialFit.SetActive(true);
                player.transform.position = new Vector3(player.transform.position.x, 1, player.transform.position.z);
            } else {
                tutorial.SetActive(true);
            }
            Time.timeScale = 0;
            if (Input.GetMouseButtonDown(0)) {
                canPlay = true;
                tutorial.SetActive(false);
                tutorialFit.SetActive(false);
                tutorialTap.SetActive(false);
                Time.timeScale = 1;
                FB.LogAppEvent("fb_mobile_tutorial_completion");
                MakePlay();
            }
        }

        //Play sfx when player is moving
        if (player != null) {
            // Plays the breath-out sound on each frame that the player is above y = 3 and lower
            // than in the previous frame.
            if (player.transform.position.y > 3) {
                if (lastY > player.transform.position.y) {
                    SoundMananger.instance.Play("BreathOut");
                }
            }
            lastY = player.transform.position.y;
        }

        int index = (currentWorld) % BlockTypes.instance.blocks.Length;
        // The prefix index is how many times the world count has wrapped the block types, capped
        // at the last prefix; with 5 types, world 7 shows "8 - " + prefixes[1] + the name of block
        // type 2.
        int prefix = Mathf.Min((currentWorld) / BlockTypes.instance.blocks.Length, BlockTypes.instance.prefixes.Length - 1);
        currentWorldText.text = (currentWorld + 1) + " - " + BlockTypes.instance.prefixes[prefix] + BlockTypes.instance.blocks[index].name;
        currentScoreText.text = "" + currentScore;
        highScoreText.text = "" + highScore;
    }


    private bool isInTutorialPosition() {
        if (isPunchFit()) {
            // Fit mode's tutorial zone is fitOffset / 20 on each side of the white target, much
            // tighter than the fitOffset tolerance used to judge the hit.
            return player != null && player.transform.position.y >= whitePunch.transform.position.y - fitOffset / 20 && player.transform.position.y <= whitePunch.transform.position.y + fitOffset / 20;
        } else {
            return playerLine.transform.position.y <= maxLine.transform.position.y && playerLine.transform.position.y >= minLine.transform.position.y + .7f;
        }
    }

    /// <summary>
    /// Freezes the current movement and judges it: it stops the tutorial pulse, stretches the line
    /// into its punch shape and pauses both sequences. canPlay is cleared before judging, so
    /// further clicks are ignored until levelClear enables input again.
    /// </summary>
    private void MakePlay() {
        needShowTutorial = false;
        tutorialTap.SetActive(false);
        tapPower = 0;
        playerLine.transform.DOKill();
        //Punch anim
        playerLine.transform.localScale = new Vector3(.5f, 4f, 1f);
        currentAnim.Pause();
        currentAnimWhite.Pause();
        canPlay = false;
        checkIfIsInsideRange();
    }

    private void checkIfIsInsideRange() {
        // The line is detached so that it stays where the punch was judged while the player
        // animates; levelClear reattaches it.
        playerLine.parent = null;
        //Hit!
        if (autoWin) {
            levelClear();
        } else {
            if (isTapTap()) {
                // In Tap mode any height at or above minLine minus spoonOfTea counts as right, so
                // there is no too-strong result.
                if (playerLine.transform.position.y >= minLine.transform.position.y - spoonOfTea) {
                    RightPunch();
                } else {
                    TooWeakPunch();
                }
                
            } else if (isPunchFit()) {
                if (player.transform.position.y >= whitePunch.transform.position.y - fitOffset && player.transform.position.y <= whitePunch.transform.position.y + fitOffset) {
                    RightPunch();
                } else {
                    TooStrongPunch();
                }
            } else {
                // The zone is widened by spoonOfTea on both sides. With minLine 0, maxLine 1 and
                // spoonOfTea 0.1, y = 1.05 is right, 1.2 is too strong and -0.05 is right.
                if (playerLine.transform.position.y <= maxLine.transform.position.y + spoonOfTea && playerLine.transform.position.y >= minLine.transform.position.y - spoonOfTea) {
                    RightPunch();
                } else if (playerLine.transform.position.y <= minLine.transform.position.y) {
                    TooWeakPunch();
                } else if (playerLine.transform.position.y >= maxLine.transform.position.y) {
                    TooStrongPunch();
                }
            }
        }
    }

    /// <summary>
    /// Tolerance added around the min and max lines when judging a punch.
    /// </summary>
    public float spoonOfTea = .1f;

    /// <summary>
    /// Failed punch: drives the player down to -6, then shatters it and pushes the pieces. Each
    /// brick hit along the way pauses for strongHitDelay, and the end screen follows after 2.5 s.
    /// </summary>
    private void TooStrongPunch() {
        if (isPunchFit()) {
            whitePunch.GetComponent<SpriteRenderer>().DOColor(Color.red, .6f);
        }
        SoundMananger.instance.Play("PunchWrong");
        MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.Failure);
        player.transform.DOMoveY(-6f, .3f).OnComplete(delegate {
            Explodable explodable = player.GetComponentInChildren<Explodable>();
            explodable.shatterType = Explodable.ShatterType.Voronoi;
            explodable.extraPoints = 3;
            explodable.orderInLayer = 8;
            explodable.explode();
            ExplosionForce ef = FindObjectOfType<ExplosionForce>();
            ef.force = 1f;
            // The explosion is centered on this controller's position, not on the player.
            ef.doExplosion(transform.position);
            SoundMananger.instance.Play("Pain");
        });
        hitDelay = strongHitDelay;
        playerLine.GetComponent<SpriteRenderer>().color = barColors[0];
        DOVirtual.DelayedCall(2.5f, restartGame);
    }

    private void TooWeakPunch() {
        if (isPunchFit()) {
            whitePunch.GetComponent<SpriteRenderer>().DOColor(Color.red, .6f);
        }
        SoundMananger.instance.Play("PunchWrong");
        MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.Failure);
        // Moves down to -4.14 and back up with an ease; hits on the way pause for weakHitDelay.
        player.transform.DOMoveY(-4.14f, .4f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine).OnComplete(delegate {
            SoundMananger.instance.Play("TooWeak");
        });
        playerLine.GetComponent<SpriteRenderer>().color = barColors[0];
        DOVirtual.DelayedCall(2.5f, restartGame);
        hitDelay = weakHitDelay;
    }

    private void RightPunch() {
        playerLine.GetComponent<SpriteRenderer>().color = barColors[1];
        levelClear();
        hitDelay = okHitDelay;
    }

    /// <summary>
    /// Counts a level as cleared: the player drops to -6 and returns, the level counters advance,
    /// and the best level is saved. After one second the camera moves to the next level's bricks,
    /// and when that move starts, play is re-armed.
    /// </summary>
    private void levelClear() {
        if (isPunchFit()) {
            whitePunch.GetComponent<SpriteRenderer>().DOColor(Color.green, .6f).SetLoops(2, LoopType.Yoyo);
        }
        SoundMananger.instance.Play("PunchRight");
        MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
        player.transform.DOMoveY(-6f, .4f);
        player.transform.DOMoveY(MovementRotine.initPos, .4f).SetDelay(.4f);
        // Toggling the particles off and on restarts their systems for the break effect.
        DOVirtual.DelayedCall(.2f, delegate {
            particles.SetActive(false);
            particles.SetActive(true);
        });
        // Zero-based index of the level just cleared, used to pick its hand icon (children 0 to
        // 5).
        int lastLevel = currentLevel - 1;
        totalLevel++;
        currentLevel++;

        if (totalLevel > maxLevel) {
            maxLevel = totalLevel;
            PlayerPrefs.SetInt("MaxLevel", totalLevel);
            PlayerPrefs.Save();
        }

        LogAchievedLevelEvent("" + totalLevel);

        bool worldComplete = false;
        Image img = hands.transform.GetChild(lastLevel).GetComponent<Image>();
        // After the sixth level the world is complete: the level resets to 1, and after 1.6 s
        // removeAllFragments advances the world and builds its bricks. Otherwise the next, taller
        // stack is built at once.
        if (currentLevel > 6) {
            img.DOFade(0.4f, .5f).SetDelay(.1f);
            currentLevel = 1;
            worldComplete = true;
            DOVirtual.DelayedCall(1.6f, removeAllFragments);
        } else {
            createBricks(currentLevel);
        }

        // For the first level of a new world, currentLevel - 1 is 0, so the camera returns to x =
        // 0.
        Camera.main.transform.DOMoveX(xOffset * (currentLevel - 1), 1f).SetDelay(1f).OnStart(delegate {
            canPlay = true;
            if (!isPunchFit()) {
                playerLine.gameObject.SetActive(true);
                playerLine.GetComponent<SpriteRenderer>().color = lineColor;
                playerLine.parent = player.transform;
                // Reattaches the line to the player at its rest offset, undoing the detach in
                // checkIfIsInsideRange.
                playerLine.transform.localPosition = new Vector3(2.3f, 0, -1);
            }
            if (gameType == GameType.Tap) {
                redFill.fillAmount = 1;
                // Tap mode refills the clock and waits for a countdown of timeToTap steps before
                // input.
                canPlay = false;
                StartCoroutine(CountDown(timeToTap));
            } else {
                whitePunch.transform.position = new Vector3(player.transform.position.x, 1, player.transform.position.z);
                currentAnimWhite = doAnimation(punchFitRotines, currentAnimWhite);
                currentAnim = doAnimation(normalRotines, currentAnim);
            }
            img.DOFade(0.4f, .5f);
            if (worldComplete) {
                for (int i = 0; i < hands.transform.childCount; i++) {
                    img = hands.transform.GetChild(i).GetComponent<Image>();
                    img.DOFade(1, 0.5f);
                }
            }
        }).OnComplete(delegate {
            // Recomputes the target lines for the new brick count, tweening them over 1 s.
            calcMinMaxLines(false);
            playerLine.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Places the target zone from the piece count n. lowest = min(3 - minSpread, -2.96 +
    /// (lineUPratio + lineNarrowRatio) * n) and highest = min(3, -2.96 + initialSpread +
    /// lineUPratio * n), kept at least minSpread apart. For example, with ratios 0.2 and 0.1, n =
    /// 3, initialSpread 1 and minSpread 0.3, this gives -2.06 and -1.36.
    /// </summary>
    private void calcMinMaxLines(bool set = false) {
        //Lowest line
        float lowest = System.Math.Min(3 - minSpread, -2.96f + lineUPratio * brickList.Count + lineNarrowRatio * brickList.Count);
        float highest = System.Math.Min(3, -2.96f + initialSpread + lineUPratio * brickList.Count);
        if (highest < lowest + minSpread) {
            highest = lowest + minSpread;                        
        }
        if (lowest > highest - minSpread) {
            lowest = highest - minSpread;
        }
        // Tap mode replaces the low line after the spacing rule, so the minSpread gap is not
        // enforced there.
        if (isTapTap()) {
            lowest = System.Math.Min(3 - minSpread, -2.96f + tapUpBase + tapUpRatio * brickList.Count);
        }
        float middle = (highest + lowest) / 2;

        // With set true the lines and the green area snap into place; otherwise they tween over 1
        // s.
        if (set) {
            minLine.transform.position = new Vector3(minLine.transform.position.x, lowest, minLine.transform.position.z);
            maxLine.transform.position = new Vector3(maxLine.transform.position.x, highest, maxLine.transform.position.z);
            greenArea.transform.position = new Vector3(greenArea.transform.position.x, middle, greenArea.transform.position.z);
            greenArea.transform.localScale = new Vector3(greenArea.transform.localScale.x, highest - lowest, greenArea.transform.localScale.z);
        } else {
            minLine.transform.DOMoveY(lowest, 1f);
            maxLine.transform.DOMoveY(highest, 1f);
            greenArea.transform.DOMoveY(middle, 1f);
            greenArea.transform.DOScaleY(highest - lowest, 1f);
        }
    }

    /// <summary>
    /// Runs after a world is complete: destroys the tracked bricks, advances the world, and saves
    /// Tap progress. It then builds level 1 of the next world and clears every exploded fragment.
    /// </summary>
    void removeAllFragments() {
        if (brickList != null)
        foreach (GameObject item in brickList) {
            Destroy(item);
        }
        currentWorld++;

        if (isTapTap()) {
            PlayerPrefs.SetInt("LastWorld", currentWorld);
            PlayerPrefs.SetInt("LastTotalLevel", totalLevel);
            PlayerPrefs.SetInt("LastScore", currentScore);
        }

        createBricks(currentLevel);
        calcMinMaxLines(false);
        foreach (GameObject item in RemoveExplodedPieces.allFragments)
            {
            Destroy(item);
        }

    }

    /// <summary>
    /// Shows the end screen by fading its background (child 0) from transparent to 0.8, showing the
    /// highscore marker (child 3) only on a new record, and filling the first two texts under child
    /// 1 with the highscore and the score.
    /// </summary>
    private void restartGame() {
        clock.SetActive(false);
        endGameScreen.SetActive(true);
        Image img = endGameScreen.transform.GetChild(0).GetComponent<Image>();
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
        img.DOFade(.8f, .5f);

        FB.LogAppEvent("Score", currentScore);
        if (newHighscore) {
            SoundMananger.instance.Play("Highscore");
            FB.LogAppEvent("Highscore", highScore);
        }
        endGameScreen.transform.GetChild(3).gameObject.SetActive(newHighscore);


        Text[] texts = endGameScreen.transform.GetChild(1).GetComponentsInChildren<Text>();
        texts[0].text = "" + highScore;
        texts[1].text = "" + currentScore;
    }

    /// <summary>
    /// Shatters one brick and adds one point; the highscore and newHighscore flag update in memory,
    /// and showPoints saves them.
    /// </summary>
    void breakBrick(GameObject brick) {

        Explodable explodable = brick.GetComponent<Explodable>();
        explodable.shatterType = Explodable.ShatterType.Voronoi;
        explodable.extraPoints = 3;
        explodable.explode();
        ExplosionForce ef = FindObjectOfType<ExplosionForce>();
        ef.doExplosion(transform.position);
        currentScore++;
        if (currentScore > highScore) {
            highScore = currentScore;
            newHighscore = true;
        }
    }

    private void Awake() {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
        initFB();
    }

    /// <summary>
    /// Activates the SDK again each time the app resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            initFB();
        }
    }

    /// <summary>
    /// Initializes the Facebook SDK if needed, then activates the app once initialization
    /// completes.
    /// </summary>
    void initFB() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            FB.Init(() => {
                FB.ActivateApp();
            });
        }
    }

    /// <summary>
    /// Handles a brick hit: plays the sound named after the brick's GameObject, pauses the player's
    /// tweens for hitDelay to give a hit-stop, and breaks the brick. The first hit of a burst
    /// schedules a single label 0.4 s later, so 3 bricks hit within that window show "+3".
    /// </summary>
    public void onPlayerCollision(GameObject brick) {
        SoundMananger.instance.Play(brick.name, 1f, true);
        player.transform.DOPause();
        DOVirtual.DelayedCall(hitDelay, delegate {
            player.transform.DOPlay();
        });
        breakBrick(brick);
        if (breakCount == 0) {
            DOVirtual.DelayedCall(.4f, showPoints);  
        }
        MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
        breakCount++;
    }

    private void showPoints() {
        //Update highscore and play sound if needed
        if (newHighscore) {
            PlayerPrefs.SetInt("highscore", highScore);
            PlayerPrefs.Save();
            // The highscore sound plays at most once per run of this controller, since the flag is
            // never set back.
            if (canPlayHighscoreSound) {
                SoundMananger.instance.Play("Highscore");
                canPlayHighscoreSound = false;
            }
        }

        var pos = new Vector3(player.transform.position.x + 1.6f, player.transform.position.y + 2f, 9);
        createTextLabel("+" + breakCount, pos);
        breakCount = 0;
    }

    /// <summary>
    /// Spawns a floating text at z 9 above the bricks (sorting order 8); it rises 5 units and fades
    /// over 2.5 s, and is destroyed when the fade ends.
    /// </summary>
    private void createTextLabel(string textString, Vector3 position) {
        var text = Instantiate(pointsText, position, new Quaternion());
        var meshRenderer = text.GetComponent<Renderer>();
        if (meshRenderer != null) {
            meshRenderer.sortingOrder = 8;
        }
        text.GetComponent<TextMesh>().text = textString;
        text.transform.DOMoveY(5f, 2.5f).SetRelative();
        text.GetComponent<Renderer>().material.DOFade(0, 2.5f).OnComplete(delegate {
            Destroy(text);
        });
    }

    /// <summary>
    /// Logs the level as a string under the standard fb_level parameter of the level-achieved app
    /// event.
    /// </summary>
    public void LogAchievedLevelEvent(string level) {
        var param = new Dictionary<string, object>();
        param["fb_level"] = level;
        FB.LogAppEvent("fb_mobile_level_achieved", parameters: param);
    }

    private bool isPunchFit() {
        return gameType == GameType.Fit;
    }

    private bool isTapTap() {
        return gameType == GameType.Tap;
    }
}
