using UnityEngine;

namespace xuelch
{
    /// <summary>
    /// 3D牌桌的根物体(子物体 root/..., croot/...)
    /// </summary>
    public class GameRunObj : MonoBehaviour
    {
        public Transform Tranself;
        public Transform root;  //随玩家座位旋转

        private static GameRunObj self = null;
        public static GameRunObj Self
        {
            get { return self; }
        }

        void Awake()
        {
            self = this;
            Tranself = transform;
            root = Tranself.Find("root");
        }
    }
}
