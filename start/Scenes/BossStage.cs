// Stands in for SkyLand_06, the elite boss's stage made in Unity's editor: ground between two walls under a
// ceiling, a music zone at the spawn point (the stage music), the elite boss at x = 12 with its behaviour tree,
// its intro cutscene (auto-played; its end hands the fight to the boss) and its outro (played by the boss's
// final death; it puts the stage music back). The tree: a branch by trigger (groggy; counter and run away,
// twice; the wave) whose default runs one sequence of patterns per phase.
using System.Collections.Generic;
using Enemy;
using Start.Assets;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class BossStage
    {
        public const string BossId = "SkyLand_06_EliteBoss";
        public const string StageBgm = "event:/BGM/SkyLand";
        // The boss's collider centre where it stands (its StartPosition).
        private static readonly Vector3 Home = new Vector3(12f, 1.2f, 0f);

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.BossPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 40, -1);
            Stage.Block(ground, -22, -3, -21, 14);
            Stage.Block(ground, 41, -3, 42, 14);
            Stage.Block(ground, -22, 15, 42, 16);

            BGMParameterTrigger music = Stage.Trigger<BGMParameterTrigger>(root, "StageMusic", 0f, 1f, 4f, 4f);
            music.Emitter = Sound.Event(StageBgm, 0f);
            BossBlackboard boss = Boss(root);

            BGMChangeCommand stageMusic = ScriptableObject.CreateInstance<BGMChangeCommand>();
            Wiring.Set(stageMusic, "bgmEvent", music.Emitter);
            TimelineModulePlayer intro = Cutscene(root, "BossIntro", true, boss, (1.5, Complete()));
            TimelineModulePlayer outro = Cutscene(root, "BossOutro", false, null, (0.2, stageMusic), (0.5, Complete()));
            boss.onDeadCallback.AddListener(entity => outro.Play());
            Wiring.Set(sequence, "triggers", new List<Trigger> { music });
            Wiring.Set(sequence, "entities", new List<InGameEntity> { boss });
        }

        // The boss as its prefab is laid out: entity, ray collision, tree runner and timeline binding on the root (on
        // the enemy layer, its box from 0.2 to 2.2 above the pivot, so the jump shot fired from the pivot clears
        // it); sprite, animator (on at the fight's start), the rotating arm and the attack points on GFX. The runner
        // is off until the intro's end; its debug document holds a split view with the tree's log view.
        private static BossBlackboard Boss(Transform parent)
        {
            GameObject go = Wiring.Make("EliteBoss", parent, Home.x, Home.y - 1.2f, GameLayer.Enemy);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 2f);
            box.offset = new Vector2(0f, 1.2f);
            BossCollision2D collision = go.AddComponent<BossCollision2D>();
            BossBlackboard boss = go.AddComponent<BossBlackboard>();
            Wiring.Set(boss, "id", BossId);

            GameObject gfx = Wiring.Make("GFX", go.transform, 0f, 0f, GameLayer.Enemy);
            SpriteRenderer sprite = gfx.AddComponent<SpriteRenderer>();
            sprite.sprite = Profiles.Blank();
            Animator animator = gfx.AddComponent<Animator>();
            animator.runtimeAnimatorController = BossAssets.Controller();
            animator.enabled = false;
            RotationPart arm = new RotationPart
            {
                NonRotationHolder = Wiring.Make("NonRotationHolder", gfx.transform),
                RotationHolder = Wiring.Make("RotationHolder", gfx.transform)
            };
            arm.RotationHolder.SetActive(false);

            boss.Collision2D = collision;
            boss.Profile = BossAssets.Profile();
            // The defence gauge is topped at the profile's stamina.
            Wiring.Set(boss.defenceComponent, "maximumDefenceLimit", boss.Profile.MaxStamina);
            boss.RotationPart = arm;
            boss.AttackPoint = Wiring.Make("AttackPoint", gfx.transform, 1f, 1.4f);
            boss.AttackPointCounter = Wiring.Make("AttackPointCounter", gfx.transform, 1f, 1.8f);
            boss.GFXObject = gfx;
            boss.Animator = animator;
            boss.otherRenderers = new List<SpriteRenderer> { sprite };

            BehaviourTreeRunner runner = go.AddComponent<BehaviourTreeRunner>();
            runner.tree = Tree();
            runner.blackboard = boss;
            runner.enabled = false;
            UIDocument debug = Wiring.Make("BTDebug", go.transform).AddComponent<UIDocument>();
            BTSplitView split = new BTSplitView();
            split.Add(new BTLogView());
            debug.rootVisualElement.Add(split);
            Wiring.Set(runner, "logDocument", debug);
            ((UnityEngine.Events.UnityEvent)Wiring.Get(boss, "onTimelineComplete")).AddListener(() => runner.enabled = true);

            TimelineBindingProvider provider = go.AddComponent<TimelineBindingProvider>();
            provider.BindingKey = "EliteBoss";
            return boss;
        }

        // A cutscene on its own object: a director and a TimelineModulePlayer (in game mode, so the player waits) whose
        // timeline holds the signals (time, command) on a command track bound to the player, and, for a listener, one
        // more track bound to it by its binding key.
        private static TimelineModulePlayer Cutscene(Transform parent, string name, bool autoPlay, BossBlackboard listener, params (double, Command)[] signals)
        {
            GameObject go = Wiring.Make(name, parent);
            PlayableDirector director = go.AddComponent<PlayableDirector>();
            Wiring.Set(director, "m_PlayOnAwake", false);
            UnityEngine.Timeline.TimelineAsset timeline = ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
            timeline.name = name;
            InGameCommandSignalTrack commands = timeline.CreateTrack<InGameCommandSignalTrack>("Commands");
            foreach ((double time, Command command) in signals)
            {
                commands.CreateMarker<InGameCommandSignal>(time).Command = command;
            }
            director.playableAsset = timeline;

            TimelineModulePlayer player = go.AddComponent<TimelineModulePlayer>();
            director.SetGenericBinding(commands, player);
            TimelineInGameBindingData bindings = ScriptableObject.CreateInstance<TimelineInGameBindingData>();
            bindings.TimelineAsset = timeline;
            if (listener != null)
            {
                InGameCommandSignalTrack listenerTrack = timeline.CreateTrack<InGameCommandSignalTrack>(listener.name);
                bindings.BindingDatas[listenerTrack] = new TimelineBindingData { ListenerName = "EliteBoss", BindingName = "PhysicalBinding" };
            }
            Wiring.Set(player, "id", SceneList.BossPlay + "_" + name);
            Wiring.Set(player, "playMode", PlayMode.GameMode);
            Wiring.Set(player, "IsAutoPlay", autoPlay);
            Wiring.Set(player, "timelineInGameBindingData", bindings);
            return player;
        }

        private static Command Complete()
        {
            return ScriptableObject.CreateInstance<TimelineCompleteCommand>();
        }

        // The boss's behaviour tree asset.
        private static BehaviourTree Tree()
        {
            return Engine.BuildAsset(() =>
            {
                OneStepBranchNode patterns = Node<OneStepBranchNode>("Patterns");
                EliteGroggytate groggy = Node<EliteGroggytate>("Groggy");
                Wiring.Set(groggy, "groggyTime", 1f);
                patterns.branches["IsGroggy"] = Sequence("GroggySequence", groggy);
                RepeatNodeBt counterTwice = Node<RepeatNodeBt>("CounterTwice");
                Wiring.Set(counterTwice, "repeatTimes", 2);
                counterTwice.child = Sequence("CounterSequence", Counter(), RunAway());
                patterns.branches["IsHit"] = counterTwice;
                EliteSpawnState spawn = Node<EliteSpawnState>("Spawn");
                Wiring.Set(spawn, "monsterSpawner", Wave());
                DebugLogNodeBt log = Node<DebugLogNodeBt>("LogWave");
                log.message = "wave";
                patterns.branches["IsSpawn"] = Sequence("SpawnSequence", log, spawn);

                PhaseNode phases = Node<PhaseNode>("Phases");
                phases.children.Add(Sequence("Phase1",
                    Air("AirUpper", EliteAirShootState.ShootType.Upper, false, 4f), Ground("GroundRow", EliteGroundShootState.ShootType.None),
                    Idle(), TeleportShoot(), Jump()));
                phases.children.Add(Sequence("Phase2",
                    Air("AirSameTime", EliteAirShootState.ShootType.SameTime, false, 3f), Ground("GroundAimed", EliteGroundShootState.ShootType.Player),
                    Idle()));
                phases.children.Add(Sequence("Phase3",
                    Air("AirSideFlipped", EliteAirShootState.ShootType.Side, true, 3f), Ground("GroundSameTime", EliteGroundShootState.ShootType.SameTime),
                    Jump(), Idle()));
                patterns.defaultBranch = phases;

                RootNode root = Node<RootNode>("Root");
                root.child = patterns;
                BehaviourTree tree = ScriptableObject.CreateInstance<BehaviourTree>();
                tree.name = "EliteBossTree";
                tree.rootNodeNode = root;
                tree.Traverse(root, node => tree.nodes.Add(node));
                return tree;
            });
        }

        private static T Node<T>(string label) where T : NodeBT
        {
            T node = ScriptableObject.CreateInstance<T>();
            node.name = label;
            node.Label = label;
            return node;
        }

        private static SequencerNodeBt Sequence(string label, params NodeBT[] children)
        {
            SequencerNodeBt sequence = Node<SequencerNodeBt>(label);
            sequence.children.AddRange(children);
            return sequence;
        }

        // Three shots from below the boss, high over its home, down toward the floor: to the left, straight down
        // and to the right (entries in that order), in frames 1, 3 and 5 of the shot.
        private static EliteAirShootState Air(string label, EliteAirShootState.ShootType type, bool flipVertical, float height)
        {
            EliteAirShootState air = Node<EliteAirShootState>(label);
            air.ShootPoistionInfo = new EliteTeleportInfo { Position = new Vector2(0f, height) };
            air.shootType = type;
            air.FlipShootVerticalDirection = flipVertical;
            EliteAirAttackInfo info = new EliteAirAttackInfo { Speed = 8f, PostDelay = 0.2f };
            for (int i = 0; i < 3; i++)
            {
                info.AttackFrameList.Add(new EliteAirAttackData
                {
                    AttackOffset = new Vector3(i - 1f, -1.4f, 0f), Direction = new Vector2(i - 1f, -1f), AttackFrame = 1 + 2 * i
                });
            }
            Wiring.Set(air, "attackInfo", info);
            return air;
        }

        // Two shots toward the player's side (left) from 3 left of home, in frames 2 and 4, post delays 0.2 and 0.4.
        private static EliteGroundShootState Ground(string label, EliteGroundShootState.ShootType type)
        {
            EliteGroundShootState shoot = Node<EliteGroundShootState>(label);
            shoot.ShootPositions = new List<Vector3> { new Vector3(-3f, 0f, 0f) };
            shoot.shootType = type;
            Wiring.Set(shoot, "attackInfos", new List<EliteGroundAttackInfo>
            {
                new EliteGroundAttackInfo { ProjectilePosition = new Vector2(0.3f, 0f), FlipShootDirection = true, AttackFrame = 2, PostDelay = 0.2f, Speed = 10f },
                new EliteGroundAttackInfo { ProjectilePosition = new Vector2(0.3f, 0.6f), FlipShootDirection = true, AttackFrame = 4, PostDelay = 0.4f, Speed = 10f }
            });
            return shoot;
        }

        private static EliteIdleState Idle()
        {
            EliteIdleState idle = Node<EliteIdleState>("Idle");
            idle.IdlePositions = new List<Vector3> { Vector3.right * 2f };
            Wiring.Set(idle, "idleTime", 0.5f);
            return idle;
        }

        // Two stands, one each side of home, with one aimed shot from each.
        private static EliteTeleportShootState TeleportShoot()
        {
            EliteTeleportShootState teleport = Node<EliteTeleportShootState>("TeleportShoot");
            teleport.TeleportInfos = new List<EliteTeleportInfo>
            {
                new EliteTeleportInfo { Position = Vector3.left * 6f }, new EliteTeleportInfo { Position = Vector3.right * 4f }
            };
            Wiring.Set(teleport, "speed", 10f);
            Wiring.Set(teleport, "postDelay", 0.2f);
            Wiring.Set(teleport, "attackFrame", 1);
            return teleport;
        }

        // From 4 right of home to 4 left of it, 3 high, one shot at the player in the first half of the flight.
        private static EliteJumpShootState Jump()
        {
            EliteJumpShootState jump = Node<EliteJumpShootState>("JumpShoot");
            jump.StartPosition = Home + Vector3.right * 4f;
            jump.EndPosition = Home + Vector3.left * 4f;
            jump.JumpHeight = 3f;
            jump.GravityScale = 2f;
            jump.AttackTimeRange = new Vector2(0.2f, 0.4f);
            Wiring.Set(jump, "speed", 10f);
            return jump;
        }

        private static EliteCounterShootState Counter()
        {
            EliteCounterShootState counter = Node<EliteCounterShootState>("CounterShoot");
            counter.TeleportPoints = Sides(4f, 2f);
            Wiring.Set(counter, "speed", 10f);
            Wiring.Set(counter, "attackFrame", 2);
            return counter;
        }

        private static EliteRunAwayState RunAway()
        {
            EliteRunAwayState runAway = Node<EliteRunAwayState>("RunAway");
            runAway.TeleportPoints = Sides(6f, 0f);
            Wiring.Set(runAway, "postDelay", 0.3f);
            return runAway;
        }

        // Two stands off home (as offsets from it): x to the left and to the right, y up.
        private static List<EliteTeleportInfo> Sides(float x, float y)
        {
            return new List<EliteTeleportInfo>
            {
                new EliteTeleportInfo { Position = new Vector2(-x, y) }, new EliteTeleportInfo { Position = new Vector2(x, y) }
            };
        }

        // The wave the boss calls: a spawner prefab whose one wave is a sword man at x = 20, stamped in.
        private static SpawnManager Wave()
        {
            GameObject go = new GameObject("BossWave");
            SpawnManager spawner = go.AddComponent<SpawnManager>();
            GameObject phase = Wiring.Make("Wave", go.transform);
            EnemySwordMan swordMan = Stage.SwordMan(phase.transform, SceneList.BossPlay + "_WaveSwordMan", 20f, 0f);
            spawner.spawnDatas = new List<SpawnData>
            {
                new SpawnData { Phase = phase, EnemyPrefab = { swordMan }, SpawnPoint = { new Vector2(20f, 0f) } }
            };
            spawner.selectedEnemy = new SelectedEnemy[0];
            spawner.IsOnField = false;
            spawner.Stamp = new GameObject("Stamp");
            spawner.ID = SceneList.BossPlay + "_BossWave";
            return spawner;
        }
    }
}
