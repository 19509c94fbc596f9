using UnityEngine;
using Xunit;

public class GridDataTests
{
    [Fact]
    public void GridScaleFollowsANewGridSizeAndTheEventSeesTheNewSize()
    {
        Vector2 seen = Vector2.zero;
        GridData.E_OnSetGridSize = size => seen = GridData.GridSize;

        GridData.GridSize = new Vector2(1.28f, 1.28f);

        Assert.Equal(2f, GridData.GridScale, 3);
        Assert.Equal(new Vector2(1.28f, 1.28f), seen);
        GridData.GridSize = GridData.InitGridSize;
    }
}
