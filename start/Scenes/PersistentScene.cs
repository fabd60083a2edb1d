// Stands in for PersistableGameScene made in Unity's editor: GameManager and everything its inspector fields
// point at — the player with its profiles and parts, the main camera with its brain and virtual camera, the
// UI canvas (scene fade, dialogue, timer, boss UI, pause menu), BGM, sound pool, camera shake and volumes, the
// debug overlay.
using System.Collections.Generic;
using Cinemachine;
using Start.Assets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using VelvaBex.SerializableDictionary;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    /// <summary>
    /// The static class holds no state. Build creates every object first and then hands GameManager
    /// and its sub-managers their references in one block, so each object exists by the time it is
    /// assigned.
    /// </summary>
    public static class PersistentScene
    {
        public static void Build()
        {
            // GameManager comes first: its Awake sets the instance that the others read when they wake.
            GameObject managerObject = Wiring.Make("GameManager");
            GameManager manager = managerObject.AddComponent<GameManager>();

            GameObject sound = Wiring.Make("Sound");
            // BGMManager and the FMOD effect pool share one "Sound" object, each given its own
            // profile from Sound.
            sound.AddComponent<BGMManager>().BGMProfile = Sound.BgmProfile();
            sound.AddComponent<FmodSfxPool>().SoundProfile = Sound.SfxProfile();

            GameObject volumes = Wiring.Make("Volumes");
            VolumeManager volumeManager = volumes.AddComponent<VolumeManager>();
            // Only the global volume starts at full weight 1. The second and slow-time volumes
            // start at 0, so they change nothing until something raises their weight.
            Volume global = Volume(volumes.transform, "GlobalVolume", 1f);
            volumeManager.GlobalVolume = global;
            volumeManager.SecondVolume = Volume(volumes.transform, "SecondVolume", 0f);
            volumeManager.SlowTimeVolume = Volume(volumes.transform, "SlowTimeVolume", 0f);
            // Both materials are made from shaders looked up by name with Shader.Find. The
            // brightness one goes into a private field by name.
            volumeManager.grayscaleMaterial = new Material(Shader.Find("Custom/Grayscale"));
            Wiring.Set(volumeManager, "brightnessMaterial", new Material(Shader.Find("Custom/Brightness")));

            // The camera (with CameraShakeManager) wakes before the player, whose states read the shake's camera.
            Camera camera = MainCamera();
            PlayerStateMachine player = Player();
            // The follow target can only be set here, after both the camera and the player exist.
            // The virtual camera is found with GetComponentInChildren because MainCamera puts it
            // on a child object.
            camera.GetComponentInChildren<CinemachineVirtualCamera>().m_Follow = player.transform;

            GameObject eventSystem = Wiring.Make("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            // The input module lets UI navigation and clicks come from the Input System rather
            // than the old input manager.
            eventSystem.AddComponent<InputSystemUIInputModule>();

            Canvas canvas = Ui.Canvas("UICanvas");
            // The HUD panel is later the sole entry of GameModeObjects, and the interaction hint
            // is placed inside it.
            GameObject hud = Ui.Panel("InGameHUD", canvas.transform);
            KeyIcons.Hint(hud.transform, "Interactive");
            SceneTranslationUI fade = Fade(canvas.transform);
            // The fade is built first because TutorialStage.PersistentUi takes it. The same
            // instance is later given to SceneTranslationManager.
            TutorialStage.PersistentUi(canvas.transform, fade);
            GameObject dialogue = Ui.Panel("DialogueUI", canvas.transform);
            DialogueUIManager dialogueUI = dialogue.AddComponent<DialogueUIManager>();
            // Dialogue bubbles are parented under the dialogue panel itself.
            Wiring.Set(dialogueUI, "bubbleParent", dialogue.transform);
            TimeAttackTimerUI timer = Timer(canvas.transform);
            // The boss UI holder starts switched off. BossUi.Build fills it, and GameManager
            // receives it as bossUIHolder.
            GameObject bossUI = Ui.Panel("BossUIHolder", canvas.transform, false);
            BossUi.Build(bossUI.transform);
            PauseInputManager pause = Pause(canvas.transform);

            // From here on, only references are assigned. Every object they point at was created
            // above.
            manager.MainCamera = camera;
            manager.GlobalVolume = global;
            manager.timerUI = timer;
            Wiring.Set(manager, "playerStateMachine", player);
            Wiring.Set(manager, "bossUIHolder", bossUI);
            // A new, blank 32 by 32 texture fills the mouse cursor field.
            Wiring.Set(manager, "mouseCourse", new Texture2D(32, 32));
            // GameManager's grid is a new root object named "Grid" holding only a Grid component.
            Wiring.Set(manager, "grid", Wiring.Make("Grid").AddComponent<Grid>());
            Wiring.Set(manager, "GameModeObjects", new List<GameObject> { hud });
            // The main menu, first stage and first gameplay scene are each looked up with
            // SceneList.Data from their SceneList entry.
            manager.GameSettingManager.MainMenuScene = SceneList.Data(SceneList.MainMenu);
            manager.GameSettingManager.FirstGameScene = SceneList.Data(SceneList.FirstStage);
            manager.GameSettingManager.FirstGamePlayScene = SceneList.Data(SceneList.FirstPlay);
            Wiring.Set(manager.UIManager, "mainCanvas", canvas);
            Wiring.Set(manager.UIManager, "pauseUI", pause);
            manager.DialogueManager.DialogueUIManager = dialogueUI;
            // The cut-scene setup receives the same player, camera and dialogue UI that
            // GameManager holds.
            CutsceneStage.Persistent(player, camera, dialogueUI);
            manager.SceneTranslationManager.SceneTranslationUI = fade;
            GameObject distortion = Wiring.Make("DistortionLine", managerObject.transform);
            // The player run-time effect manager draws with a LineRenderer on a "DistortionLine"
            // child of the GameManager object.
            Wiring.Set(manager.ObjectPoolingManager.PlayerRunTimeEffectManager, "lineRenderer", distortion.AddComponent<LineRenderer>());
            CombatHud.Build(manager, hud);
            Wiring.Set(manager.GPURopeManager, "ropePhysicsCompute", new ComputeShader());
            // The debug overlay is built last, after GameManager and all its references are in
            // place.
            DebugTool.Build();
        }

        private static Volume Volume(Transform parent, string name, float weight)
        {
            Volume volume = Wiring.Make(name, parent).AddComponent<Volume>();
            // Each volume gets its own new profile holding ChromaticAberration. Editing one
            // volume's effect therefore leaves the other two unchanged.
            volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.sharedProfile.Add<ChromaticAberration>();
            volume.weight = weight;
            return volume;
        }

        // The player as its prefab is laid out: the state machine, input, entity, ray collision and a kinematic
        // body on the root; the sprite and animator on GFX, the weak-point mark, effects and aim parts below.
        private static PlayerStateMachine Player()
        {
            // A null parent makes the player a root object, on the Player layer and tagged
            // "Player".
            GameObject go = Wiring.Make("Player", null, 0f, 0f, GameLayer.Player);
            go.tag = "Player";
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 1.8f);
            // The box is 1.8 high with its offset half of that. For a player at y = 0, the
            // collider spans 0 to 1.8, so the transform sits at the feet.
            box.offset = new Vector2(0f, 0.9f);
            // A kinematic body, so that triggers see the player; the player moves itself by rays.
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            PlayerStateMachine player = go.AddComponent<PlayerStateMachine>();
            PlayerInGameEntity entity = go.AddComponent<PlayerInGameEntity>();
            PlayerCollision2D collision = go.AddComponent<PlayerCollision2D>();
            // This one physics profile instance goes to both PlayerCollision2D here and the state
            // machine below, so both read the same values.
            PlayerPhysicsProfile physics = Profiles.Physics();
            Wiring.Set(entity, "id", "Player");
            Wiring.Set(collision, "physicsProfile", physics);

            GameObject gfx = Wiring.Make("GFX", go.transform, 0f, 0f, GameLayer.Player);
            SpriteRenderer sprite = gfx.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = gfx.AddComponent<Animator>();
            // The animator sits on GFX beside the sprite, not on the root, and the state machine
            // receives it as Animator.
            animator.runtimeAnimatorController = Controllers.Player();

            GameObject mark = Wiring.Make("WeakMark", go.transform);
            PlayerWeakMarkPoint weakMark = mark.AddComponent<PlayerWeakMarkPoint>();
            Wiring.Set(weakMark, "spriteRenderers", new[] { mark.AddComponent<SpriteRenderer>() });

            GameObject aimHolder = Wiring.Make("ShurikenAimHolder", go.transform);
            GameObject aimPointer = Wiring.Make("AimPointer", aimHolder.transform);

            player.GFX = gfx;
            player.WeakMarkObject = weakMark;
            // The input controller is read, not added. It is expected to be on the player after
            // the components above, and would be null otherwise.
            player.inputController = go.GetComponent<PlayerInputController>();
            player.combatProfile = Profiles.Combat();
            player.PhysicsProfile = physics;
            // Rewards are aimed at a point 2 above the player's feet, near the top of the 1.8-high
            // box.
            player.RewardTarget = Wiring.Make("RewardTarget", go.transform, 0f, 2f).transform;
            player.FollowEffectObject = Wiring.Make("FollowEffect", go.transform);
            player.Entity = entity;
            player.Collision2D = collision;
            player.Animator = animator;
            Wiring.Set(player, "ShurikenObject", Shuriken());
            // The trail particles, gamepad aim line and aim pointers are children of the player or
            // the aim holder, so they move with it.
            Wiring.Set(player, "MoveSpeedBuffTrailEffect", Wiring.Make("MoveSpeedBuffTrail", go.transform).AddComponent<ParticleSystem>());
            Wiring.Set(player, "gamdPadAimLineRenderer", Wiring.Make("GamePadAimLine", go.transform).AddComponent<LineRenderer>());
            Wiring.Set(player, "ShurikenAimHolder", aimHolder);
            Wiring.Set(player, "gamePadAimPointer", aimPointer.AddComponent<SpriteRenderer>());
            Wiring.Set(player, "shurikenAimPointer", Wiring.Make("ShurikenAimLine", aimHolder.transform).AddComponent<LineRenderer>());
            // The state list receives every PlayerStateType value, in the order Enum.GetValues
            // returns them, which is by value.
            Wiring.Set(player, "List_e_States", new List<PlayerStateType>((PlayerStateType[])System.Enum.GetValues(typeof(PlayerStateType))));
            return player;
        }

        private static ShurikenObject Shuriken()
        {
            // The shuriken is built inside BuildAsset's callback, and the ShurikenObject that the
            // callback returns is what the player's field receives.
            return UnityEngine.StandIn.Engine.BuildAsset(() =>
            {
                GameObject go = new GameObject("Shuriken");
                go.layer = GameLayer.ThrowShuriken;
                CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
                circle.radius = 0.2f;
                Rigidbody2D body = go.AddComponent<Rigidbody2D>();
                // With gravity scale 0, the body keeps a straight path instead of falling.
                body.gravityScale = 0f;
                SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
                sprite.sprite = Profiles.Blank();
                ShurikenObject shuriken = go.AddComponent<ShurikenObject>();
                shuriken.coll = circle;
                // Shuriken settings: it moves at 30, reaches 12, and fades out over 0.3 s. Its
                // 0.2-radius circle collider is passed in as coll.
                Wiring.Set(shuriken, "MoveSpeed", 30f);
                Wiring.Set(shuriken, "ThrowRange", 12f);
                Wiring.Set(shuriken, "fadeOutDuration", 0.3f);
                Wiring.Set(shuriken, "TrailEffect", new GameObject("Trail"));
                Wiring.Set(shuriken, "spriteRenderer", sprite);
                Wiring.Set(shuriken, "rigid", body);
                return shuriken;
            });
        }

        // The main camera with its brain and camera shake; its virtual camera below follows the player through a
        // framing transposer at distance 10, so the view is looked at on the z = 0 plane.
        private static Camera MainCamera()
        {
            GameObject go = Wiring.Make("Main Camera");
            go.tag = "MainCamera";
            // The camera stands 10 back on z, matching the framing transposer's distance.
            go.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = go.AddComponent<Camera>();
            camera.fieldOfView = 60f;
            go.AddComponent<CinemachineBrain>();
            go.AddComponent<CameraBridge>();

            GameObject vcamObject = Wiring.Make("CM vcam", go.transform);
            CinemachineVirtualCamera vcam = vcamObject.AddComponent<CinemachineVirtualCamera>();
            vcam.m_Lens.FieldOfView = 60f;
            CinemachineFramingTransposer body = vcam.AddCinemachineComponent<CinemachineFramingTransposer>();
            body.m_CameraDistance = 10f;
            // The framing aims 2.9 above the tracked target, so the view centres above the
            // player's feet and over its 1.8-high body.
            body.m_TrackedObjectOffset = new Vector3(0f, 2.9f, 0f);

            CameraShakeManager shake = go.AddComponent<CameraShakeManager>();
            Wiring.Set(shake, "vCam", vcam);
            SerializableDictionary<CameraShakeType, CinemachineImpulseSource> shakes = new SerializableDictionary<CameraShakeType, CinemachineImpulseSource>();
            // One impulse source is made for each CameraShakeType and keyed by that type, so every
            // shake type has its own source object named "Shake_" plus the type.
            foreach (CameraShakeType type in System.Enum.GetValues(typeof(CameraShakeType)))
            {
                shakes[type] = Wiring.Make("Shake_" + type, go.transform).AddComponent<CinemachineImpulseSource>();
            }
            Wiring.Set(shake, "camShake", shakes);
            return camera;
        }

        // The full-screen fade image and the cut-scene skip gauge.
        private static SceneTranslationUI Fade(Transform canvas)
        {
            GameObject go = Ui.Panel("SceneTranslationUI", canvas);
            SceneTranslationUI fade = go.AddComponent<SceneTranslationUI>();
            GameObject image = Ui.Panel("TranslationImage", go.transform);
            Image black = image.AddComponent<Image>();
            // The fade image is black with alpha 0, so the scene shows through until the fade
            // raises the alpha.
            black.color = new Color(0f, 0f, 0f, 0f);
            GameObject skip = Wiring.MakeUI("CutSceneSkip", go.transform);
            // The skip gauge starts invisible through its CanvasGroup alpha of 0.
            skip.AddComponent<CanvasGroup>().alpha = 0f;
            fade.cutSceneSkipImg = skip.AddComponent<Image>();
            Wiring.Set(fade, "translationImg", black);
            // A scene fade takes 0.5 s.
            Wiring.Set(fade, "translationImageDuration", 0.5f);
            return fade;
        }

        private static TimeAttackTimerUI Timer(Transform canvas)
        {
            GameObject go = Wiring.MakeUI("TimeAttackTimerUI", canvas);
            CanvasGroup group = go.AddComponent<CanvasGroup>();
            // The timer starts invisible. The same CanvasGroup is passed to the timer, which
            // controls its alpha from then on.
            group.alpha = 0f;
            TimeAttackTimerUI timer = go.AddComponent<TimeAttackTimerUI>();
            Wiring.Set(timer, "canvasGroup", group);
            Wiring.Set(timer, "timerText", Ui.Label(go.transform, "TimerText", null));
            return timer;
        }

        // The pause menu: one panel holds PauseInputManager and PauseUI (resume, options, back to the title), so it
        // is off until the pause opens it and off again when it closes, with the options screens and the skill select
        // below it; the confirm prompt opens on the canvas.
        private static PauseInputManager Pause(Transform canvas)
        {
            GameObject group = Ui.Panel("PauseGroup", canvas);
            GameObject panel = Ui.Panel("PausePanel", group.transform);
            PauseInputManager pause = panel.AddComponent<PauseInputManager>();
            PauseUI pauseUI = panel.AddComponent<PauseUI>();
            Wiring.Set(pauseUI, "selectButtons", new List<OutGameButtonUI>
            {
                Ui.Button(panel.transform, "resume", "UI_Pause_Resume", 0f, 100f),
                Ui.Button(panel.transform, "option", "UI_Pause_Option", 0f, 0f),
                Ui.Button(panel.transform, "mainMenu", "UI_Pause_MainMenu", 0f, -100f)
            });
            Wiring.Set(pause, "pausePanel", panel);
            // The skill select is built under the pause panel and wired to the same
            // PauseInputManager.
            SkillSelect.Build(pause, panel.transform);
            Wiring.Set(pause, "pauseUI", pauseUI);
            // This is a second, separate options screen under the pause panel, distinct from the
            // one the main menu builds.
            Wiring.Set(pauseUI, "optionUI", OptionScreens.Build(panel.transform));
            return pause;
        }
    }
}
