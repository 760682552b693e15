/*
 * The tests play the game end to end: Program.Start loads the title with key=value settings,
 * Program.Command sends clicks, waits and resume events, and Engine.Frame steps single frames.
 * Results are read from scene objects, PlayerPrefs and the console, where the game's "sound:",
 * "analytics:" and "haptic:" lines are captured. Private GameController members are reached by
 * reflection. Each test gets a new class instance, so its own console buffer and prefs file. Test
 * parallelization is off because Console.SetOut and static fields such as Time.timeScale are
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's scenes through the engine stand-in as a user would, and reads what the game shows.
public class GameTests : IDisposable {
  /// <summary>
  /// Play clears this buffer, so assertions only see output produced after the game scene opened.
  /// </summary>
  readonly StringWriter printed = new StringWriter();
  /// <summary>
  /// GetTempFileName creates a fresh empty file, so saved scores and levels start blank for every
  /// test but persist across repeated Play calls within one test.
  /// </summary>
  readonly string prefs = Path.GetTempFileName();
  GameController game;

  public GameTests() {
    Console.SetOut(printed);
    PlayerPrefs.UseFile(prefs);
    // This reset is needed because the tutorial leaves timeScale at 0, and the value is static.
    Time.timeScale = 1;
  }

  public void Dispose() => File.Delete(prefs);

  // From the title into the game scene, with these settings.
  void Play(params string[] settings) {
    // Calling Play again in the same test restarts from the title. The click presses the start
    // button, and its ButtonPress sound is then cleared from the buffer.
    Program.Start(settings);
    Program.Command("click");
    game = Object.FindObjectOfType<GameController>();
    printed.GetStringBuilder().Clear();
  }

  string Printed => printed.ToString();
  static float Y(GameObject g) => g.transform.position.y;
  /// <summary>
  /// The player's first child is the moving line that a click is judged against, compared with the
  /// minLine and maxLine heights.
  /// </summary>
  float Line => Y(game.player.transform.GetChild(0).gameObject);

  static void WaitUntil(Func<bool> done) {
    // Stops early once done is true. The final Assert makes a timeout of 1800 frames fail the test
    // rather than pass silently.
    for (int i = 0; i < 1800 && !done(); i++) Engine.Frame();
    Assert.True(done());
  }

  void Hit() {
    // Waits for the line to be at least 0.1 inside both edges of the band, so the click counts as
    // a hit. The 3-second wait lets the hit resolve before the next step.
    WaitUntil(() => Line > Y(game.minLine) + .1f && Line < Y(game.maxLine) - .1f);
    Program.Command("click");
    Program.Command("wait 3");
  }

  /// <summary>
  /// Only non-public instance methods are searched. An unknown name makes GetMethod return null,
  /// and the Invoke call then throws.
  /// </summary>
  object Call(string method, params object[] args) =>
    typeof(GameController).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, args);

  void AssertEndScreen(bool badge) {
    Assert.True(game.endGameScreen.activeSelf);
    // The end screen's second child holds the high score text first and the current score text
    // second. The fourth child is the badge checked below.
    var texts = game.endGameScreen.transform.GetChild(1).GetComponentsInChildren<Text>();
    Assert.Equal(game.highScoreText.text, texts[0].text);
    Assert.Equal(game.currentScoreText.text, texts[1].text);
    Assert.Equal(badge, game.endGameScreen.transform.GetChild(3).gameObject.activeSelf);
  }

  [Fact]
  public void StartButtonOpensTheGame() {
    Program.Start();
    Assert.Null(Object.FindObjectOfType<GameController>());
    Program.Command("click");
    Assert.Contains("sound: ButtonPress", Printed);
    Assert.NotNull(Object.FindObjectOfType<GameController>());
  }

  [Fact]
  public void TutorialStopsTimeThenAHitBreaksTheBrickAndBuildsTheNextLevel() {
    Play();
    WaitUntil(() => game.tutorial.activeSelf);
    // The tutorial freezes time while the line is already in the band, so the next click is a hit.
    Assert.Equal(0, Time.timeScale);
    Assert.InRange(Line, Y(game.minLine), Y(game.maxLine));
    Program.Command("click");
    Program.Command("wait 1");
    Assert.Equal(1, Time.timeScale);
    Assert.Contains("sound: Wood", Printed);
    Assert.Equal("+1", Object.FindObjectOfType<TextMesh>().text);
    Assert.Equal("1", game.currentScoreText.text);
    Program.Command("wait 2.1");
    // The camera has moved to x = 10. The lines' expected height, traced: -2.96 + 2 × (1.3 + 0.1)
    // = -0.16.
    Assert.Equal(10, Camera.main.transform.position.x, 2);
    // A block and a gap lift the lines.
    Assert.Equal(-2.96f + 2 * (1.3f + .1f), Y(game.minLine), 2);
  }

  [Fact]
  public void StrongAndWeakPunchesEndTheRound() {
    Play("testRoutine=0");
    // A click with the line more than 0.5 above the top is too strong. The second round clicks
    // straight away, which is too weak and scores 0.
    WaitUntil(() => Line > Y(game.maxLine) + .5f);
    Program.Command("click");
    Program.Command("wait 2.6");
    Assert.Contains("sound: Pain", Printed);
    Assert.False(game.player.GetComponentInChildren<Explodable>().gameObject.activeSelf);
    AssertEndScreen(true);
    Play("testRoutine=0");
    Program.Command("click");
    Program.Command("wait 2.6");
    Assert.Contains("sound: TooWeak", Printed);
    Assert.Equal("0", game.currentScoreText.text);
    AssertEndScreen(false);
  }

  [Fact]
  public void FitHitsOnTheTargetAndMissesAwayFromIt() {
    Play("gameType=Fit");
    WaitUntil(() => game.tutorialFit.activeSelf);
    Program.Command("wait 0.1");
    // Once the Fit tutorial shows, the player stands level with the target. The first click
    // scores, and the click 1.1 s later misses and turns the target red.
    Assert.Equal(Y(game.whitePunch), Y(game.player), 2);
    Program.Command("click");
    Program.Command("wait 1.1");
    Program.Command("click");
    Program.Command("wait 1");
    Assert.Equal("1", game.currentScoreText.text);
    Assert.Equal(Color.red, game.whitePunch.GetComponent<SpriteRenderer>().color);
    Program.Command("wait 2");
    AssertEndScreen(true);
  }

  [Fact]
  public void TapCountsDownAndTapsRaiseThePlayerUntilTheClockJudges() {
    // The countdown loop records each distinct text while it is visible. Eight taps lift the
    // player more than 0.6 above its start. The second round never taps and ends too weak.
    Play("gameType=Tap", "timeToTap=2");
    var shown = new List<string>();
    WaitUntil(() => {
      string text = game.countDown.GetComponent<Text>().text;
      if (game.countDown.activeSelf && shown.LastOrDefault() != text) shown.Add(text);
      return text == "GO!";
    });
    Assert.Equal(new[] { "3", "2", "1", "GO!" }, shown);
    Program.Command("wait 0.1");
    for (int i = 0; i < 8; i++) Program.Command("click");
    Assert.Equal("UP", Object.FindObjectOfType<TextMesh>().text);
    Assert.True(Y(game.player) > MovementRotine.initPos + .6f);
    Program.Command("wait 2");
    Assert.Contains("sound: ClockEnd", Printed);
    Assert.Contains("sound: PunchRight", Printed);
    Play("gameType=Tap", "timeToTap=2");
    Program.Command("wait 6");
    Assert.Contains("sound: TooWeak", Printed);
  }

  [Fact]
  public void SixLevelsAdvanceTheWorldAndTapResumesIt() {
    // The fragment list is static and is cleared so that only this test's pieces are checked. All
    // of them must compare equal to null, that is, be gone by the time world 2 is reached.
    RemoveExplodedPieces.allFragments.Clear();
    Play("gameType=Tap", "autoWin=true", "timeToTap=1");
    WaitUntil(() => game.currentWorldText.text == "2 - Stone");
    Assert.NotEmpty(RemoveExplodedPieces.allFragments);
    Assert.All(RemoveExplodedPieces.allFragments, f => Assert.True(f == null));
    // The restart shares this test's prefs file, which shows the world was saved.
    Play("gameType=Tap");
    Program.Command("wait 0.1");
    Assert.Equal("2 - Stone", game.currentWorldText.text);
  }

  [Fact]
  public void HighScoreAndMaxLevelAreSavedShownAndReset() {
    // Two hits give a saved high score and MaxLevel of 3, with the Highscore sound played only
    // once. A later Play reads 3 back, and resetMaxLevel=true shows 0 and stores MaxLevel 1.
    Play("testRoutine=0");
    Hit();
    Hit();
    Assert.Single(Regex.Matches(Printed, "sound: Highscore"));
    Assert.Equal(3, PlayerPrefs.GetInt("highscore"));
    Assert.Equal(3, PlayerPrefs.GetInt("MaxLevel"));
    Play();
    Program.Command("wait 0.1");
    Assert.Equal("3", game.highScoreText.text);
    Play("resetMaxLevel=true");
    Program.Command("wait 0.1");
    Assert.Equal("0", game.highScoreText.text);
    Assert.Equal(1, PlayerPrefs.GetInt("MaxLevel"));
  }

  [Fact]
  public void SoundsPlayWithPitchOrLoop() {
    Program.Start();
    // PlayLoop on the same name changes this same source: it loops and its pitch is back to 1.
    var sound = SoundMananger.instance.Play("ButtonPress", 1.5f, true);
    Assert.Contains("sound: ButtonPress", Printed);
    Assert.Equal(1.5f, sound.source.pitch);
    Assert.False(sound.source.loop);
    SoundMananger.instance.PlayLoop("ButtonPress");
    Assert.True(sound.source.loop);
    Assert.Equal(1f, sound.source.pitch);
  }

  [Fact]
  public void ResumeActivatesTheAppAndAHitLogsTheLevelAndVibrates() {
    Play("testRoutine=0");
    Program.Command("resume");
    Assert.Contains("analytics: activate app", Printed);
    Hit();
    Assert.Contains("analytics: fb_mobile_level_achieved fb_level=2", Printed);
    Assert.Contains("haptic: HeavyImpact", Printed);
    Assert.Contains("haptic: LightImpact", Printed);
  }

  [Fact]
  public void UpdateGameDataLogsTheGameName() {
    Play("updateGameData=true", "gameType=Fit");
    Program.Command("wait 0.1");
    Assert.Contains("Fit game", Printed);
  }

  [Fact]
  public void RoutinesAboveTheLevelAreNeverChosenUnlessTestRoutineForcesThem() {
    Play();
    // Without testRoutine, twenty draws at the first level all give routine 0. Setting testRoutine
    // to 1 forces routine 1.
    for (int i = 0; i < 20; i++) Assert.Same(game.normalRotines.animations[0], Call("doAnimation", game.normalRotines, null));
    game.normalRotines.testRoutine = 1;
    Assert.Same(game.normalRotines.animations[1], Call("doAnimation", game.normalRotines, null));
  }

  [Fact]
  public void BricksAndBandFollowTheLevelRules() {
    Play();
    // Rebuilds the bricks and recomputes the lines with true, then returns the lowest line's
    // height.
    float MinLine(int bricks) {
      Call("createBricks", bricks);
      Call("calcMinMaxLines", true);
      return Y(game.minLine);
    }
    // Six bricks are one block and five gaps.
    MinLine(6);
    var bricks = (List<GameObject>)typeof(GameController).GetField("brickList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
    Assert.Equal(new[] { "Wood" }.Concat(Enumerable.Repeat("WoodGap", 5)).Select(n => n + "(Clone)"), bricks.Select(b => b.name));
    // However little the initial spread, the top line stays minSpread above the lowest.
    float normal = MinLine(2);
    game.initialSpread = 0;
    Assert.Equal(normal, MinLine(2), 3);
    Assert.Equal(normal + game.minSpread, Y(game.maxLine), 3);
    // Past maxLevelStart + 2 levels, hard mode raises the lowest line.
    typeof(GameController).GetField("totalLevel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, 10);
    Assert.Equal(normal + 2 * .1f * (game.hardModeSpreadRatio - 1), MinLine(2), 3);
  }
}
