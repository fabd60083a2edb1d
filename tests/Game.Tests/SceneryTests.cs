// The scenery of SkyLand_10: the fake-perspective parallax, its Mono path (ParallaxSystemMono) and its
// Entities path (ParallaxSystem over baked ParallaxData, fed the camera by CameraBridge); the ropes; SimpleAnimator.
using FMODUnity.StandIn;
using Start;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SceneryTests : GameTest
    {
        private static GameObject Layer(string name)
        {
            return Scenes.CurrentSceneRoot.transform.Find(name).gameObject;
        }

        // The scale of a layer 20 from the camera, rounded to 1/steps when steps is not 0.
        private static float Scale(float steps)
        {
            float scale = Camera.main.orthographicSize / Mathf.Tan(30f * Mathf.Deg2Rad) / 20f;
            return steps > 0f ? Mathf.Round(scale * steps) / steps : scale;
        }

        private static void StartInSkyLand10()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.SceneryPlay));
            NewGame();
            Assert.True(WaitFor(() => InScene(SceneList.SceneryPlay) && Game.PlayMode == PlayMode.GameMode));
            GameWorld.Run(30);
        }

        // A layer at depth 20 from the camera is drawn at scale (orthographic size) * cot(30°) / 20, rounded to 1/16; the layer
        // at x = 60 is culled until the player walks towards it, and the layers stay behind as the camera moves.
        [Fact]
        public void MonoLayersScaleByDepthAndCullOutOfView()
        {
            StartInSkyLand10();
            GameObject hills = Layer("Hills");
            GameObject far = Layer("FarHills");
            Assert.Equal(Scale(16f), hills.transform.localScale.x, 3);
            Assert.True(hills.GetComponent<SpriteRenderer>().enabled);
            Assert.False(far.GetComponent<SpriteRenderer>().enabled);

            float hillsX = hills.transform.position.x;
            Assert.True(Hold("rightArrow", () => far.GetComponent<SpriteRenderer>().enabled));
            Assert.True(hills.transform.position.x > hillsX + 1f);
            Assert.True(far.transform.position.x < 60f);
        }

        // The baked layers: ParallaxSystem writes their LocalToWorld from the camera entity (the layer over the spawn
        // keeps (1 - scale) of the camera's move), disables the far one until the camera comes near, when it is
        // enabled again, and disables the one left behind. A restart's load bakes them anew, the last load's gone.
        [Fact]
        public void BakedLayersFollowTheCameraEntityAndComeBackIntoView()
        {
            StartInSkyLand10();
            Game.ReStartGame();
            Assert.True(WaitFor(() => Scenes.IsLoadingScene));
            Assert.True(WaitFor(() => InScene(SceneList.SceneryPlay) && Game.PlayMode == PlayMode.GameMode));
            EntityManager em = World.DefaultGameObjectInjectionWorld.EntityManager;
            Entity near = em.CreateEntityQuery(ComponentType.ReadOnly<ParallaxData>()).GetSingletonEntity();
            Entity far = em.CreateEntityQuery(ComponentType.ReadOnly<ParallaxData>(), ComponentType.ReadOnly<Disabled>()).GetSingletonEntity();
            Assert.Equal(60f, em.GetComponentData<ParallaxData>(far).OriginalPos.x);
            Assert.Equal(Scale(0f), em.GetComponentData<LocalToWorld>(near).Value.c0.x, 3);

            Assert.True(Hold("rightArrow", () => Camera.main.transform.position.x > 10f));
            Assert.Equal(10f * (1f - Scale(0f)), em.GetComponentData<LocalToWorld>(near).Position.x, 0);
            Assert.True(Hold("rightArrow", () => !em.HasComponent<Disabled>(far)));
            Assert.True(em.HasComponent<Disabled>(near));
            Assert.Equal(0, UnityEngine.StandIn.Engine.ErrorCount);
        }

        // The CPU rope hangs its eight nodes about 0.5 apart below its anchor and sways in the wind; the GPU rope is
        // cut into three segments a unit of its spline and settles under GameManager's rope manager.
        [Fact]
        public void RopesHangAndAreStepped()
        {
            StartInSkyLand10();
            LineRenderer line = Layer("CPURope").GetComponent<LineRenderer>();
            Assert.Equal(8, line.positionCount);
            Assert.Equal(0.5f, Vector3.Distance(line.GetPosition(3), line.GetPosition(4)), 1);
            Assert.True(line.GetPosition(7).y < 6f - 2.5f);
            float x = line.GetPosition(7).x;
            GameWorld.Run(60);
            Assert.NotEqual(x, line.GetPosition(7).x);

            GPURope gpu = Layer("GPURope").GetComponent<GPURope>();
            Assert.Equal(12, gpu.SegmentCount);
            Assert.False(gpu.IsStabilizing);
        }

        // SimpleAnimator plays the windmill's default state on Start: its frames, the blades' scale curve, the lamp in
        // the second half and its sound; at the end onAnimationComplete takes the blades off.
        [Fact]
        public void SimpleAnimatorPlaysItsStateAndCompletes()
        {
            Assert.True(GameWorld.Boot(firstStage: SceneList.SceneryPlay));
            NewGame();
            Assert.True(WaitFor(() => FmodBank.PlayingCount("event:/Object/Windmill") > 0));
            GameWorld.Run(2);
            Assert.Equal(1, FmodBank.PlayingCount("event:/Object/Windmill"));
            Assert.True(WaitFor(() => InScene(SceneList.SceneryPlay) && Game.PlayMode == PlayMode.GameMode));
            SimpleAnimator windmill = Find<SimpleAnimator>();
            Assert.Equal(0, windmill.CurrentFrame);
            Transform blades = windmill.transform.Find("Blades");
            Assert.True(WaitFor(() => windmill.CurrentFrame == 1, 20));
            Assert.InRange(blades.localScale.x, 1.2f, 1.6f);
            Assert.True(WaitFor(() => windmill.transform.Find("Lamp").gameObject.activeSelf, 20));
            Assert.True(WaitFor(() => !blades.gameObject.activeSelf, 20));
            Assert.False(windmill.IsPlaying);

            // Played again, it shows its first frame at once, not the last one left from before.
            SpriteRenderer renderer = windmill.GetComponent<SpriteRenderer>();
            Sprite[] frames = ((List<AnimationStateData>)Wiring.Get(windmill, "cachedStates"))[0].sprites;
            Assert.Same(frames[2], renderer.sprite);
            windmill.Play("Windmill");
            GameWorld.Run(1);
            Assert.Same(frames[0], renderer.sprite);
        }

        // GameManager starts the atlas manager, which preloads every atlas of the "atlas" label.
        [Fact]
        public void SpriteAtlasesArePreloadedAtBoot()
        {
            Assert.True(GameWorld.Boot());
            Assert.Equal(9, Game.AddressableSpriteAtlasManager.GetLoadedAtlasNames().Count);
            Assert.True(Game.AddressableSpriteAtlasManager.IsAtlasLoaded("SpriteAtlas_Boss"));
        }
    }
}
