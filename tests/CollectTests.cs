using UnityEngine;
using Xunit;

public class CollectTests {
    [Fact]
    public void WalkingOntoARupeeCollectsIt() {
        Game.Load();
        int rupees = Game.Count("rupee");
        Game.Place(18, 61.5f);
        Game.Hold(KeyCode.RightArrow, 10);
        Assert.Equal(1, Game.Inventory.GetRupees());
        Assert.Equal(rupees - 1, Game.Count("rupee"));
    }
}
