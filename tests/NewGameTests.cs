using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    [Fact]
    public void NewGameAndRespawn()
    {
        S_GeneralControl game = Play.Game();
        S_Player player = game.player;
        Assert.True(Vector3.Distance(S_PlayerShip.instance.rechargeStation.respawnOriginTransform.position, player.playerTransform.position) < 0.05f);
        Assert.Equal(100, player.healthSystem.currentHealth);
        Assert.Equal(100, player.healthSystem.currentStamina);
        Assert.Contains("generator=50/on detector=20/off thrusters=20/off", Host.State());

        Play.Run("key x");
        // One X press takes 20 health, so 100 becomes 80. The third argument compares to zero
        // decimal places.
        Assert.Equal(80, player.healthSystem.currentHealth, 0);
        // health regenerates between presses: the sixth one reaches 0
        Play.Run("key x", "key x", "key x", "key x", "key x");
        Assert.False(player.isAlive);
        Assert.Equal(0, Play.Find<CanvasGroup>("HUD_AliveGroup").alpha);
        Assert.Equal(1, Play.Find<CanvasGroup>("HUD_DeadGroup").alpha);

        Play.Run("key space");
        Assert.True(player.isAlive);
        Assert.Equal(1, Play.Find<CanvasGroup>("HUD_AliveGroup").alpha);

        // a new game leaves no handler of the last one's objects
        Play.Game();
        // The event is private and static, so it outlives the scene. Reflection reads its
        // invocation list directly.
        var handlers = (System.Delegate)typeof(S_Player).GetField("OnAliveStatusChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Expected count is one handler per alive-status canvas group in the new scene, plus one
        // other subscriber.
        Assert.Equal(1 + GameObject.all.Count(g => g.GetComponent<S_UIPlayer_DisplayCanvasGroupAliveStatus>() != null), handlers.GetInvocationList().Length);
    }
}
