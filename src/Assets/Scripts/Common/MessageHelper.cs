/*
 * Unity component that drives MessageManage every frame (connect and close notices, then decoding)
 * and closes the game socket when the application quits.
 */
using UnityEngine;

public class MessageHelper : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        MessageManage.OnConnected();
        MessageManage.OnClosed();
        MessageManage.pre_Decode();
	}
    void OnApplicationQuit()
    {
        if (MessageManage.Socket_Game != null)
        {
            MessageManage.Socket_Game.Close();
            MessageManage.Socket_Game.ExitAPP();
        }
    }
}
