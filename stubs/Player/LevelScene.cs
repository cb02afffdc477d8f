// Part of the Player (stand-in for the Unity player): the scene "Level", the stage alone.
// No "/UI Manager" object, so StageControl.Start begins a round by itself; no lobby, so the round's
// result is not sent. The objects are those the stage's code looks up or dereferences; art is blank.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public class LevelScene : SceneBuilder
    {
        public override void Build(Player player)
        {
            var camera = MainCamera();
            Framework();
            Game(camera, Obj("Scoreboard"));
            Prefabs.HelpTip();
        }

        /// <summary>The main camera: orthographic, one world unit per screen point, the screen
        /// spanning x 0..640 and y -960..0.</summary>
        public static Camera MainCamera()
        {
            var g = Obj("Main Camera", null, 320, -480, -1000);
            g.tag = "MainCamera";
            var cam = g.AddComponent<Camera>();
            cam.isOrthoGraphic = true;
            cam.orthographicSize = 480;
            return cam;
        }

        /// <summary>The client framework's object: the session (CaramelBehaviour.caramel) with no
        /// login and no lobby; and the frame-rate overlay.</summary>
        public static Caramel Framework()
        {
            var g = Obj("caramel");
            g.AddComponent<CaramelController>()._logLevel = Player.logLevel;
            Obj("FPS").AddComponent<FPS>();   // the frame-rate overlay; removes its object unless the log level is above zero
            return g.AddComponent<Caramel>();
        }

        /// <summary>
        /// The game root "/Game" (the stage, its pools, the timer, fever, the mascot, Ready/Go,
        /// time-up and the pause menu, wired as the scene file would) and the Scoreboard on
        /// scoreboardHost, which stays outside the root. The root is built inactive and switched on
        /// at the end, so every Awake sees its fields set. StageControl sits on the root and the
        /// Stage below it, so StageControl's activation coroutine runs ahead of the Stage's pool
        /// filling in each frame: the jewels' Start (a frame after the pool filled) comes before
        /// the round's Begin.
        /// </summary>
        public static StageControl Game(Camera camera, GameObject scoreboardHost)
        {
            var game = Obj("Game");
            game.active = false;
            var control = game.AddComponent<StageControl>();
            var scoreboard = scoreboardHost.AddComponent<Scoreboard>();
            scoreboard._mode = GAME_MODE.TIMEATTACK;

            var stage = Add<Stage>("Stage", game, 12, -190);
            stage._camera = camera;
            stage._controls = control;
            stage._flyweights = Pool("Jewels", game, new List<int> { 49, 49, 10, 30, 10, 20 },
                JewelTemplate(),
                Template("Fragments", Anim("Blow", 6, 20)),
                Template("Aura", Anim("Hyper1", 4, 10, -1), Anim("Hyper2", 4, 10, -1)),
                Template("GravityLight", Colours("Light", 4, 15, -1)),
                Template("Mark", Anim("ColorSplash", 4, 10, -1), Anim("PlusSec2", 4, 10, -1), Anim("Multiplier", 4, 10, -1)),
                Template("Flash", Anim("Flash", 8, 15)));
            var stars = Prefab("Player/VioletStars", "VioletStars");
            Add<ParticleEmitter>("Particles", stars);
            var popup = Prefab("Player/ScorePopup", "ScorePopup");
            popup.AddComponent<SpriteText>();
            stage._hyperEffects = Pool("Effects", game, new List<int> { 49, 5, 5, 3, 30, 5 },
                Template("YellowBurst", Anim("Burst", 6, 20)),
                Template("PlusTwo", Anim("PlusTwo", 4, 10, -1)),
                Template("RainbowBall", Anim("Ball", 4, 10, -1)),
                stars,
                popup,
                Template("MultiplierPopup", Anim("x2", 4, 10, -1), Anim("x3", 4, 10, -1)));

            var brown = Add<Brown>("Brown", game);
            brown.animations = new[] { Anim("idle", 4, 10, -1), Anim("combo", 6, 10), Anim("fever", 6, 10, -1), Anim("timeup", 6, 10, -1) };
            var ball = Sprite("RainbowBall", game, Anim("Ball", 4, 10, -1));
            var fever = Add<FeverTime>("Fever", game);
            fever._brown = brown;
            fever._rainbowBall = Clip(ball.gameObject, 1, WrapMode.Loop);
            fever._gauge = Add<UIProgressBar>("Gauge", fever.gameObject);
            fever._lightballs = new SimpleSprite[3];
            for (int i = 0; i < 3; i++)
            {
                fever._lightballs[i] = Add<SimpleSprite>("Lightball" + i, fever.gameObject);
                fever._lightballs[i].gameObject.AddComponent<Renderer>().sharedMaterial = new Material { name = "Lightball" + i };
            }
            fever._combo = Sprite("Combo", fever.gameObject, Anim("Combo"));
            fever._comboCount = Text("ComboCount", fever._combo.gameObject);

            control._stage = stage;
            control._mainCamera = camera;
            control._brown = brown;
            control._rainbowBall = ball;
            control._feverTime = fever;
            control._timer = Text("Timer", game, "1:00");
            control._timerGauge = Add<UIProgressBar>("TimerGauge", game);
            var alert = Obj("Alert", game);
            control._alert = Clip(alert, 1, WrapMode.Loop);
            alert.active = false;
            control._readyGo = new List<GameObject> { Obj("Ready", game), Obj("Go", game) };
            Clip(control._readyGo[0], 1f);
            Clip(control._readyGo[1], 0.8f);
            foreach (var g in control._readyGo) g.active = false;
            control._timeup = new[] { Sprite("TimeUp", game, Anim("TimeUp")), Sprite("LastBonus", game, Anim("LastBonus")) };
            foreach (var s in control._timeup)
            {
                Clip(s.gameObject, 1f);
                s.gameObject.active = false;
            }
            control._pauseButton = Ctl<UIButton>("Pause", game, control, "Pause");
            control._pause = Obj("PauseMenu", game);
            Ctl<UIButton>("Resume", control._pause, control, "Resume");
            Ctl<UIButton>("Quit", control._pause, control, "Quit");
            control._restartButton = Ctl<UIButton>("Restart", control._pause, control, "Restart");
            control._pause.active = false;

            scoreboard._stage = stage;
            scoreboard._fever = fever;
            scoreboard._scoreText = Add<Counter>("Score", game);
            scoreboard._scoreText.text = "0";

            game.active = true;
            return control;
        }

        /// <summary>A pool of templates (by index) with their idle capacities.</summary>
        static Flyweights Pool(string name, GameObject parent, List<int> capacities, params GameObject[] templates)
        {
            var pool = Add<Flyweights>(name, parent);
            pool._templates = templates;
            pool._capacities = capacities;
            return pool;
        }

        /// <summary>A prefab with one sprite.</summary>
        static GameObject Template(string name, params UVAnimation[] anims)
        {
            var g = Prefab("Player/" + name, name);
            g.AddComponent<PackedSprite>().animations = anims;
            return g;
        }

        static readonly string[] colours = { "Yellow", "Brown", "Green", "Pink", "White", "Red", "Blue" };

        /// <summary>One animation per jewel colour, in Jewel.Category order.</summary>
        static UVAnimation[] Colours(string prefix, int frames, float rate, int loops)
        {
            var a = new UVAnimation[colours.Length];
            for (int i = 0; i < a.Length; i++) a[i] = Anim(prefix + colours[i], frames, rate, loops);
            return a;
        }

        /// <summary>
        /// The jewel: a sprite with, by index, 0-6 the colours (a blink played once), 7-13 the
        /// Hyper1s, 14-20 the Hyper2s, 21 unused, 22-28 the surprised faces, then "Hyper3" (one
        /// frame per colour, cycling), and the Jewel behaviour.
        /// </summary>
        static GameObject JewelTemplate()
        {
            var anims = new List<UVAnimation>(Colours("", 6, 15, 0));
            anims.AddRange(Colours("Hyper1", 4, 10, -1));
            anims.AddRange(Colours("Hyper2", 4, 10, -1));
            anims.Add(Anim("Unused", 1));
            anims.AddRange(Colours("Surprised", 1, 15, 0));
            anims.Add(Anim("Hyper3", 7, 7, -1));
            var g = Template("Jewel", anims.ToArray());
            g.AddComponent<Jewel>();
            return g;
        }
    }
}
