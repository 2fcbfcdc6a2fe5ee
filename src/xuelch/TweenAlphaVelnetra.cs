using UnityEngine;

namespace xuelch
{
    /// <summary>
    /// 牌桌上的透明度渐变(方位灯,中间玻璃)
    /// </summary>
    public class TweenAlphaVelnetra : TweenAlpha
    {
        public static TweenAlphaVelnetra Begin(GameObject go, float duration, float alpha)
        {
            TweenAlphaVelnetra comp = UITweener.Begin<TweenAlphaVelnetra>(go, duration);
            comp.from = comp.value;
            comp.to = alpha;
            return comp;
        }
    }
}
