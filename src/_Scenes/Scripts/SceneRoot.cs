using UnityEngine;

/// <summary>
/// 场景根: 场景文件不在工程中, 由它创建场景里应有的对象, 各一个; VelnetraSDK 最后 (它的 Start 启动游戏)
/// </summary>
public class SceneRoot : MonoBehaviour
{
    void Awake()
    {
        new GameObject("UIRoot");
        new GameObject("ResHelper").AddComponent<ResHelper>();
        new GameObject("HttpHelper").AddComponent<HttpHelper>();
        new GameObject("MessageHelper").AddComponent<MessageHelper>();
        GameObject sound = new GameObject("SoundHelper");
        new GameObject("sourceAudio").AddComponent<AudioSource>().transform.SetParent(sound.transform);
        sound.AddComponent<SoundHelper>();
        new GameObject("ReplaySDK").AddComponent<ReplaySDK>();
        new GameObject("GameIEn").AddComponent<GameIEn>();
        new GameObject("GameRunObj").AddComponent<xuelch.GameRunObj>();
        new GameObject("VelnetraSDK").AddComponent<VelnetraSDK>();
    }
}
