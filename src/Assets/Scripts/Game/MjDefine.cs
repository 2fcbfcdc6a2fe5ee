/// <summary>
/// 麻将点击事件 way: 0 点击, 1 按下/移入, 2 松开/移出
/// </summary>
public delegate void MjClick(Majiang mj, int way);

/// <summary>
/// 麻将颜色(材质 mjMaterial/名字)
/// </summary>
public enum MjColor
{
    normal,
    select,     //选中同值的牌
    active,     //可操作的牌
    unclick     //锁定不可点的牌
}

/// <summary>
/// 麻将动画(Animations/名字)
/// </summary>
public enum MjAni
{
    mjDaopai,
    mjPupai,
    mjMoveBeg,
    mjMoveEnd,
    mjStandAni,
    mjStandAni1,
    mjStandBigAni
}
