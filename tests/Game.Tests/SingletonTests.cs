// Issue 3, Singleton<T>: GameManager.Instance follows the one object it belongs to.
using Start;
using Xunit;

namespace Game.Tests
{
    public class SingletonTests : GameTest
    {
        // In a fresh world (the last one's manager destroyed) Instance is null until GameManager's object wakes, is
        // that object once awake, and is null again once it is destroyed.
        [Fact]
        public void InstanceIsNullBeforeWakeAndAfterDestroy()
        {
            Assert.True(GameWorld.Boot());
            GameWorld.Start();
            Assert.Null(GameManager.Instance);
            Assert.True(WaitFor(() => GameManager.Instance != null, 300));
            GameManager manager = Find<GameManager>();
            Assert.Same(manager, GameManager.Instance);
            UnityEngine.Object.Destroy(manager.gameObject);
            GameWorld.Run(1);
            Assert.Null(GameManager.Instance);
        }
    }
}
