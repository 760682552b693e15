// The host, in place of the Unity player: builds the title and game scenes in code, runs the
// engine stand-in's frame loop and turns typed commands into clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
  static string[] settings = new string[0];
  static List<GameObject> roots;
  static Sprite blank = new Sprite();

  public static void Main(string[] args) {
    Start(args);
    Console.WriteLine(Status());
    for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) Console.WriteLine(Command(line));
    // The player saves PlayerPrefs on quit.
    PlayerPrefs.Save();
  }

  // Opens the title scene; the game scene gets these name=value settings.
  public static void Start(params string[] args) {
    settings = args;
    Engine.sceneBuilder = Build;
    SceneManager.LoadScene(0);
  }

  // Runs one typed command and returns the status line.
  public static string Command(string line) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault()) {
      case "click":
        Engine.Click();
        Engine.Frame();
        break;
      case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame();
        break;
      case "pause":
      case "resume":
        Engine.Broadcast("OnApplicationPause", words[0] == "pause");
        break;
      default:
        return "commands: click, wait SECONDS, pause, resume, quit";
    }
    return Status();
  }

  static string Status() {
    var game = Object.FindObjectOfType<GameController>();
    if (game == null) return "scene 0 | click to start";
    string Y(GameObject g) => g.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture);
    var end = game.endGameScreen.transform.GetChild(1).GetComponentsInChildren<Text>();
    return $"scene 1 | world {game.currentWorldText.text} | score {game.currentScoreText.text} | high {game.highScoreText.text}"
      + $" | player {Y(game.player)} line {Y(game.player.transform.GetChild(0).gameObject)} min {Y(game.minLine)} max {Y(game.maxLine)} target {Y(game.whitePunch)}"
      + (game.tutorial.activeSelf || game.tutorialFit.activeSelf || game.tutorialTap.activeSelf ? " | tutorial" : "")
      + (game.countDown.activeSelf ? " | countdown " + game.countDown.GetComponent<Text>().text : "")
      + (game.endGameScreen.activeSelf ? $" | end: highscore {end[0].text} score {end[1].text}" : "");
  }

  static GameObject Make(string name, Transform parent = null, float y = 0, bool active = true) {
    var g = new GameObject(name);
    if (parent == null) roots.Add(g);
    g.transform.parent = parent;
    g.transform.localPosition = new Vector3(0, y, 0);
    g.SetActive(active);
    return g;
  }

  static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new() =>
    Make(name, parent, 0, active).AddComponent<T>();

  static Sound[] Sounds(params string[] names) =>
    names.Select(n => new Sound { name = n, clip = new AudioClip { name = n } }).ToArray();

  // A block or gap: child 0 holds the sprite, box and scripts, and is named as its hit's sound.
  static GameObject Brick(string name) {
    var brick = Make(name);
    var piece = Make(name, brick.transform);
    piece.AddComponent<SpriteRenderer>().sprite = blank;
    piece.AddComponent<Collider2D>().size = new Vector2(2, .3f);
    piece.AddComponent<Block>();
    piece.AddComponent<Explodable>();
    piece.AddComponent<RemoveExplodedPieces>();
    Engine.Prefab(brick);
    return brick;
  }

  // Pairs of amount (a share of the way up to finalPos) and duration.
  static MovementRotine Routine(int minLevel, int maxLevel, params float[] moves) => new MovementRotine {
    minLevel = minLevel,
    maxLevel = maxLevel,
    movements = Enumerable.Range(0, moves.Length / 2).Select(i => new Movement { amount = moves[2 * i], duration = moves[2 * i + 1] }).ToArray()
  };

  static void Build(int scene) {
    roots = new List<GameObject>();
    if (scene == 0) {
      var title = Make("Title");
      title.AddComponent<SoundMananger>().sounds = Sounds("ButtonPress");
      title.AddComponent<StartButton>().startButton = title.AddComponent<Button>();
      return;
    }
    Make("Sounds").AddComponent<SoundMananger>().sounds = Sounds("ButtonPress", "ClockTick", "ClockEnd", "BreathIn", "BreathOut",
      "PunchWrong", "PunchRight", "TooWeak", "Pain", "Highscore", "Wood", "WoodGap", "Stone", "StoneGap");
    Make("GameData").AddComponent<GameDataManager>().data = new[] {
      new GameData { gameName = "Normal game" }, new GameData { gameName = "Fit game" }, new GameData { gameName = "Tap game" } };
    var blocks = Make("BlockTypes").AddComponent<BlockTypes>();
    blocks.blocks = new[] {
      new BlockType { name = "Wood", prefab = Brick("Wood"), ratio = 1.3f, tapUpBase = 1.5f, tapUpRatio = .2f },
      new BlockType { name = "Stone", prefab = Brick("Stone"), ratio = 1.3f, tapUpBase = 1.6f, tapUpRatio = .2f } };
    blocks.noBricks = new[] {
      new BlockType { name = "Wood gap", prefab = Brick("WoodGap") },
      new BlockType { name = "Stone gap", prefab = Brick("StoneGap") } };
    blocks.prefixes = new[] { "", "Super " };

    var game = Make("GameController").AddComponent<GameController>();
    var camera = Make("Main Camera");
    camera.AddComponent<Camera>();
    var player = game.player = Make("Player", camera.transform, MovementRotine.initPos);
    player.AddComponent<Player>().controller = game;
    player.AddComponent<Collider2D>().size = new Vector2(1, .2f);
    var line = Add<SpriteRenderer>("Line", player.transform);
    line.transform.localPosition = new Vector3(2.3f, 0, -1);
    var fist = Make("Fist", player.transform);
    fist.AddComponent<SpriteRenderer>().sprite = blank;
    fist.AddComponent<Collider2D>();
    fist.AddComponent<Explodable>();

    game.lines = Make("Lines", camera.transform);
    game.minLine = Make("MinLine", game.lines.transform);
    game.maxLine = Make("MaxLine", game.lines.transform);
    game.bars = Make("Bars", camera.transform);
    game.greenArea = Make("GreenArea", game.bars.transform);
    game.strenghBar = Make("StrengthBar", camera.transform);
    game.whitePunch = Add<SpriteRenderer>("WhitePunch", camera.transform).gameObject;
    game.whitePunch.transform.localPosition = new Vector3(0, 1, 0);
    game.hands = Make("Hands");
    for (int i = 0; i < 6; i++) Add<Image>("Hand", game.hands.transform);
    game.currentWorldText = Add<Text>("World");
    game.currentScoreText = Add<Text>("Score");
    game.highScoreText = Add<Text>("Highscore");
    game.endGameScreen = Make("EndGame", active: false);
    Add<Image>("Fade", game.endGameScreen.transform);
    var texts = Make("Texts", game.endGameScreen.transform);
    Add<Text>("Highscore", texts.transform);
    Add<Text>("Score", texts.transform);
    Make("Restart", game.endGameScreen.transform);
    Make("NewHighscore", game.endGameScreen.transform);
    game.countDown = Add<Text>("CountDown", active: false).gameObject;
    game.clock = Make("Clock");
    game.redFill = Add<Image>("RedFill", game.clock.transform);
    game.tutorial = Make("Tutorial", active: false);
    game.tutorialFit = Make("TutorialFit", active: false);
    game.tutorialTap = Make("TutorialTap", active: false);
    Make("Finger", game.tutorialTap.transform);
    Make("Finger", game.tutorialTap.transform);
    game.particles = Make("Particles");
    Add<ParticleSystem>("Dust", game.particles.transform);
    Add<ParticleSystem>("Chips", game.particles.transform);
    Make("Explosion").AddComponent<ExplosionForce>();
    game.pointsText = Make("Points");
    game.pointsText.AddComponent<TextMesh>();
    game.pointsText.AddComponent<Renderer>();
    Engine.Prefab(game.pointsText);
    game.bricksPrefab = Add<SpriteRenderer>("Base").gameObject;
    Engine.Prefab(game.bricksPrefab);
    game.barColors = new[] { Color.red, Color.green };
    game.initialSpread = 2;

    // The player's routines, and the white target's: still at y = 1 on level 1, moving after.
    game.normalRotines = Make("PlayerRoutines").AddComponent<MovementRotines>();
    game.normalRotines.objectToMove = player.transform;
    game.normalRotines.isRelative = true;
    game.normalRotines.rotines = new[] { Routine(-1, -1, .85f, 2.5f, -.85f, 2.5f), Routine(4, -1, .85f, 1.5f, -.85f, 1.5f) };
    game.punchFitRotines = Make("TargetRoutines").AddComponent<MovementRotines>();
    game.punchFitRotines.objectToMove = game.whitePunch.transform;
    game.punchFitRotines.rotines = new[] { Routine(-1, 1, 0, 1), Routine(2, -1, .3f, 2, -.3f, 2) };

    // As the Inspector would: each name=value setting on every script that has that public field.
    foreach (var pair in settings.Select(s => s.Split('=', 2))) {
      foreach (var script in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>())) {
        var field = script.GetType().GetField(pair[0]);
        if (field == null) continue;
        field.SetValue(script, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1], true)
          : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
      }
    }
  }
}
