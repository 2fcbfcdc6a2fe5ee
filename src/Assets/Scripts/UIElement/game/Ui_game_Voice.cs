/*
 * Runs a chat picker with two tabs, preset voice phrases and twelve faces; toggle_voice decides
 * which tab is visible. Either tab sends a chatData through SendMsg_4_110 addressed from and to
 * the local seat, with systype 1 for a phrase or 2 for a face, and then closes the picker. The
 * phrase list is rebuilt from VoiceCoinfig.voicetext on every show and reuses item objects it has
 * already cloned. Sending phrases is throttled by Ui_voice.isClick, which a per-tick counter
 * resets; chatData is the message record also used by the user info panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ui_game_Voice : UIBase
{
	UIToggle toggle_voice;
	UIToggle toggle_face;

	/// <summary>
	/// The phrase tab; its static self lets each item reach the shared throttle flag and prompt.
	/// </summary>
	class Ui_voice
	{
		public GameObject objself;
		UIScrollView currScrollView;
		UIGrid currGrid;
		GameObject germObj;
		public GameObject obj_prompt;
		public bool isClick=true;
		int flagtime=0;
		int hidetime = 0;
		List<Ui_voiceItem> ui_voiceItemList = new List<Ui_voiceItem>();

		public Ui_voice(Transform trs)
		{
			// The static self points at the most recently constructed instance, and items read
			// isClick through it.
			self = this;
			objself = trs.gameObject;
            VelnetraSDK.Self.OnTimeTickCount+=Self_OnTimeTickCount;

			currScrollView = trs.FindChild("ScrollView").GetComponent<UIScrollView>();
			currGrid = trs.FindChild("ScrollView/grid").GetComponent<UIGrid>();
			germObj = trs.FindChild("ScrollView/item").gameObject;
			// The template stays hidden; Show clones it and activates each clone.
			germObj.SetActive(false);
			obj_prompt = trs.FindChild("prompt").gameObject;
			obj_prompt.SetActive(false);
		}
        public static Ui_voice self = null;

        /// <summary>
        /// Counts only while clicks are locked: the prompt hides when hidetime passes 2, and
        /// clicking reopens when flagtime passes 5, on the sixth tick after a send.
        /// </summary>
        private void Self_OnTimeTickCount()
        {
           if (!isClick)
           {
			   flagtime++;
			   hidetime++;
			   if(hidetime>2){
			   		obj_prompt.SetActive(false);
					hidetime=0;
			   }
			   if (flagtime > 5)
               {
                   isClick = true;
				   flagtime=0;
               }
           }
        }


		/// <summary>
		/// The item list only grows; items are filled in the dictionary's value order and any
		/// surplus is hidden. For example, with 5 existing items and 3 phrases, items 3 and 4 get
		/// Set(-1, null).
		/// </summary>
		public void Show()
		{
			int count = VoiceCoinfig.Self.voicetext.Count;
			if (ui_voiceItemList.Count < count)
			{
				for (int i = ui_voiceItemList.Count; i < count; i++)
				{
					GameObject item = GameObject.Instantiate(germObj);
					item.name = i.ToString();
					// Setting parent keeps the world transform, so scale and position are reset to
					// sit correctly in the grid.
					item.transform.parent = currGrid.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.SetActive(true);
					ui_voiceItemList.Add(new Ui_voiceItem(item.transform));
				}
			}
			int k = 0;
			foreach (string text in VoiceCoinfig.Self.voicetext.Values)
			{
				// k is the phrase's position in the Values enumeration and becomes the effID that
				// is sent.
				ui_voiceItemList[k].Set(k, text);
				k++;
			}
			for (int j = k; j < ui_voiceItemList.Count; j++)
			{
				ui_voiceItemList[j].Set(-1, null);
			}
			currScrollView.ResetPosition();
			currGrid.Reposition();
			objself.SetActive(true);
		}

		public void Hide()
		{
			objself.SetActive(false);
		}
	}

	class Ui_voiceItem
	{
		public GameObject objself;
		public UILabel lb_voice;

		public Ui_voiceItem(Transform trs)
		{
			objself = trs.gameObject;
			lb_voice = trs.FindChild("lb").GetComponent<UILabel>();
			UIEventListener.Get(trs.FindChild("bg").gameObject).onClick = OnClick_Voice;
		}
		int ItemIdx;
		void OnClick_Voice(GameObject go)
		{
			// The first click sends and locks the throttle; clicks while it is locked only show
			// the prompt.
			if (Ui_game_Voice.Ui_voice.self.isClick)
            {
				Ui_game_Voice.Ui_voice.self.isClick = false;
				chatData data = new chatData
				{
					systype = 1,
					from = DeskHelper.Self.MySite,
					to = DeskHelper.Self.MySite,
					effID = (sbyte)ItemIdx,
					textval = lb_voice.text
				};

				HallMsg.Self.currGameMsg.SendMsg_4_110(data);
				Ui_game_Voice.Self.Hide();
            }
           else
           {
               Ui_game_Voice.Ui_voice.self.obj_prompt.SetActive(true);
           }
		}
	    /// <summary>
	    /// An idx of -1 hides the item and leaves its old index and text in place.
	    /// </summary>
	    public void Set(int idx, string text)
		{
			if (idx == -1)
			{
				objself.SetActive(false);
				return;
			}
			ItemIdx = idx;
			lb_voice.text = text;
			objself.SetActive(true);
		}
	}

	class Ui_face
	{
		public GameObject objself;
		GameObject[] btns_face;

		public Ui_face(Transform trs)
		{
			objself = trs.gameObject;
			// Expects children named "1" to "12" under grid; the clicked name is parsed as the
			// face id.
			btns_face = new GameObject[12];
			for (int i = 1; i <= 12; i++)
			{
				btns_face[i - 1] = trs.FindChild("grid/" + i).gameObject;
				UIEventListener.Get(btns_face[i - 1]).onClick = OnClick_faces;
			}
		}
		void OnClick_faces(GameObject go)
		{
			chatData data = new chatData
			{
				systype = 2,
				from = DeskHelper.Self.MySite,
				to = DeskHelper.Self.MySite,
				effID = sbyte.Parse(go.name),
				textval = string.Empty
			};

			HallMsg.Self.currGameMsg.SendMsg_4_110(data);

			Ui_game_Voice.Self.Hide();
		}

		public void Show()
		{
			objself.SetActive(true);
		}

		public void Hide()
		{
			objself.SetActive(false);
		}
	}

	Ui_voice ui_voice;
	Ui_face ui_face;


	private static Ui_game_Voice self = null;

	public static void StaticHide()
	{
		if (self != null)
		{
			self.Hide();
		}
	}

	public static Ui_game_Voice Self
	{
		get
		{
			if (self == null)
			{
				self = new Ui_game_Voice();
				self.LoadGame();
			}
			return self;
		}
	}

	protected override void LoadGame()
	{
        formName = "game_voice";
		base.LoadGame();

        UIEventListener.Get(TranSelf.FindChild("root/bg0").gameObject).onClick = go => { Hide(); };

		toggle_voice = TranSelf.FindChild("root/TopRightAnchor/title0").GetComponent<UIToggle>();
		// Only toggle_voice has a listener, and its value alone decides which tab is visible.
		toggle_voice.onChange.Add(new EventDelegate(OnToggleVoiceChanged));
		toggle_face = TranSelf.FindChild("root/TopRightAnchor/title1").GetComponent<UIToggle>();

		ui_voice = new Ui_voice(TranSelf.FindChild("root/TopRightAnchor/rootvoice"));
		ui_face = new Ui_face(TranSelf.FindChild("root/TopRightAnchor/rootface"));
	}
	void OnToggleVoiceChanged()
	{
		if (toggle_voice.value)
		{
			ui_voice.Show();
			ui_face.Hide();
		}
		else
		{
			ui_voice.Hide();
			ui_face.Show();
		}
	}

	public override void Show()
	{
		base.Show();
		// The toggle is set after base.Show, so opening the picker selects the voice tab.
		toggle_voice.value = true;
	}

	public override void Hide()
	{
		base.Hide();
	}

}

/// <summary>
/// A chat message: systype picks phrase (1), face (2) or effect (3), from and to are seat indexes,
/// effID is the item id, and textval carries phrase text.
/// </summary>
public class chatData
{
	public sbyte systype;
	public sbyte from;
	public sbyte to;
	public sbyte effID;
	public string textval = string.Empty;
}
