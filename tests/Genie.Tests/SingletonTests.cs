using UnityEngine;
using Xunit;

public class SingletonTests
{
    [Fact]
    public void InstanceIsTheSceneComponentAndIsRemadeAfterItIsDestroyed()
    {
        PlayerLoop.Reset();
        Profiler placed = new GameObject("Tools").AddComponent<Profiler>();
        Assert.Same(placed, Singleton<Profiler>.Instance);

        Object.Destroy(placed.gameObject);
        PlayerLoop.RunFrame();

        Profiler made = Profiler.Instance;
        Assert.True(made != null);
        Assert.NotSame(placed, made);
    }
}
