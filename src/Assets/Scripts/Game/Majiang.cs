/*
 * Unity component for one tile object. Awake caches the collider, the Animation and the first
 * child's renderer and mesh; all visual work (face, flip, lift, markers) happens on that child so
 * the root can be tweened freely. PaiVal swaps the mesh and derives huase, SetLaizi may override
 * huase with 5 or 6, and From places a marker whose angle comes from owner and from. So Owner or
 * SetParent must run before From, and PaiVal before SetLaizi. Setting Visible to false calls Init,
 * which returns the tile to a neutral face-up state with input off, and input callbacks reach
 * listeners through eventPai as codes 0, 1 and 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Majiang : MonoBehaviour {

    #region 私有变量
    /// <summary>
    /// Resolved once per class by layer name; To2D and To3D push them down the whole hierarchy.
    /// </summary>
    private static int statLayer2d = LayerMask.NameToLayer("2d");
    private static int statLayer3d = LayerMask.NameToLayer("3d");


    private Renderer rendSelf;
    private MeshFilter meshSelf;
    private Transform rendTrans;

    private BoxCollider collSelf;
    private Transform tranSelf;
    private GameObject objSelf;
    private Animation aniSelf;
    /// <summary>
    /// Marker objects are created on first need and after that are only toggled active.
    /// </summary>
    private GameObject objPiziFlg;
    private GameObject objLaiziFlg;
    private GameObject objTingFlg;
    private GameObject objFangXiangFlg;
    /// <summary>
    /// Tile value; Init sets it to 0 without swapping the mesh.
    /// </summary>
    sbyte paiVal;
    bool isBack = false;
    bool isSelect = false;

    /// <summary>
    /// Guards LocalPos so that only its first assignment is kept.
    /// </summary>
    bool bInit = false;
    sbyte owner = -1;  // 东南西北 0123
    /// <summary>
    /// Seat the tile came from; -1 means none and hides the direction marker.
    /// </summary>
    sbyte from = -1;
    /// <summary>
    /// -1 means not computed; the Huase getter fills it on first read.
    /// </summary>
    sbyte huase = -1;
    #endregion

    #region  MONO
    /// <summary>
    /// Receives this tile plus a code: 1 on press or drag-over, 2 on release or drag-out, 0 on
    /// click or drop.
    /// </summary>
    public event MjClick eventPai;

    void Awake()
    {
        objSelf = this.gameObject;
        tranSelf = transform;
        aniSelf = GetComponent<Animation>();
        collSelf = objSelf.GetComponent<BoxCollider>();
        // A first child is required; the renderer, the mesh and every marker live there, so
        // flipping and lifting carry the markers along.
        rendTrans = tranSelf.GetChild(0);
        rendSelf = rendTrans.GetComponent<Renderer>();
        meshSelf = rendTrans.GetComponent<MeshFilter>();
    }
    #endregion

    #region 属性
    public sbyte Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    public sbyte From
    {
        get { return from; }
        set {
            from = value;
            // Calls SetFangXiangFlg at once, and that reads owner, so the owner must already be
            // set.
            SetFangXiangFlg();
        }
    }

    /// <summary>
    /// Disabling the collider stops the tile receiving input callbacks; Init turns it off.
    /// </summary>
    public bool EventsEnable
    {
        get { return collSelf.enabled; }
        set { collSelf.enabled = value; }
    }

    public sbyte Huase
    {
        get
        {
            // Init resets huase to -1, so the first read after a reset recomputes it from paiVal.
            if (huase < 0)
            {
                updateHuase();
            }
            return huase;
        }
    }

    public sbyte PaiVal
    {
        get { return paiVal; }
        set
        {
            paiVal = value;
            // Recomputing here overwrites a 5 or 6 set by SetLaizi, so SetLaizi has to be repeated
            // after the value changes.
            updateHuase();
            meshSelf.sharedMesh = ResHelper.Self.GetMjMesh(paiVal);
        }
    }
    #endregion

    #region 表现逻辑


    public void SetTingFlag()
    {
        // Does nothing on a hidden tile. The first visible call builds and parents the marker;
        // later calls only reactivate it.
        if (Visible)
        {
            if (objTingFlg == null)
            {
                objTingFlg = ResHelper.Self.GetMjFlg(2);
                if (objTingFlg != null)
                {
                    Transform tr = objTingFlg.transform;
                    tr.parent = rendTrans;
                    tr.localPosition = Vector3.zero;
                    tr.localScale = new Vector3(1, 1, 1);
                    tr.localRotation = Quaternion.identity;
                    // The marker takes the tile's current layer so it matches the 2d or 3d layer
                    // already applied.
                    SetLayer(tr, objSelf.layer);
                }
            }
            else
            {
                objTingFlg.SetActive(true);
            }
        }
    }
    public void HideTingFlag()
    {
        if (Visible && objTingFlg != null)
        {
            objTingFlg.SetActive(false);
        }
    }

    public void SetFangXiangFlg()
    {
        if (Visible)
        {
            if (from != -1)
            {
                if (objFangXiangFlg == null)
                {
                    objFangXiangFlg = ResHelper.Self.GetMjFlg(3);
                    if (objFangXiangFlg != null)
                    {
                        Transform tr = objFangXiangFlg.transform;
                        tr.parent = rendTrans;
                        // Unlike the other markers, this one gets a fixed offset and a 1, 0.6, 0.6
                        // scale; its rotation is set again below on every call.
                        tr.localPosition = new Vector3(0, 0.06f, 0.12f);
                        tr.localScale = new Vector3(1, 0.6f, 0.6f);
                        SetLayer(tr, objSelf.layer);
                    }
                }
                else
                {
                    objFangXiangFlg.SetActive(true);
                }

                objFangXiangFlg.transform.localRotation = Quaternion.Euler(getFangXiang());
            }
            else
            {
                if (objFangXiangFlg != null)
                {
                    objFangXiangFlg.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The angle depends only on (from - owner) mod 4: 0 gives 180, 1 gives -90, 2 gives 0 and 3
    /// gives 90 about x. Example: owner 1 and from 3 differ by 2, giving 0; owner 3 and from 0
    /// differ by 1, giving -90. Values outside 0..3 fall through to zero rotation.
    /// </summary>
    private Vector3 getFangXiang()
    {
        Vector3 rot=Vector3.zero;
        switch(owner)
        {
            case 0:
                switch(from)
                {
                    case 0:
                    rot = new Vector3(180, 0, 0);
                    break;
                    case 1:
                    rot = new Vector3(-90, 0, 0);
                    break;
                    case 2:
                    rot = new Vector3(0, 0, 0);
                    break;
                    case 3:
                    rot = new Vector3(90, 0, 0);
                    break;
                }
                break;
            case 1:
                switch (from)
                {
                    case 0:
                        rot = new Vector3(90, 0, 0);
                    break;
                    case 1:
                    rot = new Vector3(180, 0, 0);
                    break;
                    case 2:
                    rot = new Vector3(-90, 0, 0);
                    break;
                    case 3:
                    rot = new Vector3(0, 0, 0);
                    break;
                }
                break;
            case 2:
                switch (from)
                {
                    case 0:
                        rot = new Vector3(0, 0, 0);
                        break;
                    case 1:
                        rot = new Vector3(90, 0, 0);
                        break;
                    case 2:
                        rot = new Vector3(180, 0, 0);
                        break;
                    case 3:
                        rot = new Vector3(-90, 0, 0);
                        break;
                }
                break;
            case 3:
                switch (from)
                {
                    case 0:
                        rot = new Vector3(-90, 0, 0);
                        break;
                    case 1:
                        rot = new Vector3(0, 0, 0);
                        break;
                    case 2:
                        rot = new Vector3(90, 0, 0);
                        break;
                    case 3:
                        rot = new Vector3(180, 0, 0);
                        break;
                }
                break;

        }
        return rot;
    }
    public void SetLaizi(List<sbyte> lz, List<sbyte> pz)
    {
        // lz is tested before pz, so a value in both lists gets only the first marker and huase 5.
        // The other marker is hidden, so at most one of the two shows.
        if (Visible)
        {
            if (lz != null && lz.Contains(paiVal))
            {
                // 设置了普子标记，清除掉
                if (objPiziFlg != null)
                {
                    objPiziFlg.SetActive(false);
                }

                // 彩子
                if (objLaiziFlg == null)
                {
                    objLaiziFlg = ResHelper.Self.GetMjFlg(0);
                    if (objLaiziFlg != null)
                    {
                        Transform tr = objLaiziFlg.transform;
                        tr.parent = rendTrans;
                        tr.localPosition = Vector3.zero;
                        tr.localScale = new Vector3(1, 1, 1);
                        tr.localRotation = Quaternion.identity;
                        SetLayer(tr, objSelf.layer);
                    }
                }
                else
                {
                    objLaiziFlg.SetActive(true);
                }
               
                // Overrides the computed huase until PaiVal or a SetLaizi call that matches
                // neither list recomputes it.
                huase = 5;
            }
            else if (pz != null && pz.Contains(paiVal))
            {
                // 设置了来子标记，清除掉
                if (objLaiziFlg != null)
                {
                    objLaiziFlg.SetActive(false);
                }
                // 普子
                if (objPiziFlg == null)
                {
                    objPiziFlg = ResHelper.Self.GetMjFlg(1);
                    if (objPiziFlg != null)
                    {
                        Transform tr = objPiziFlg.transform;
                        tr.parent = rendTrans;
                        tr.localPosition = Vector3.zero;
                        tr.localScale = new Vector3(1, 1, 1);
                        tr.localRotation = Quaternion.identity;
                        SetLayer(tr, objSelf.layer);
                    }
                }
                else
                {
                    objPiziFlg.SetActive(true);
                }
               
                huase = 6;
            }
            else
            {
                // 设置了普子标记，清除掉
                if (objPiziFlg != null)
                {
                    objPiziFlg.SetActive(false);
                }
                // 设置了来子标记，清除掉
                if (objLaiziFlg != null)
                {
                    objLaiziFlg.SetActive(false);
                }
                // Neither list holds the value, so huase returns to its range-based value.
                updateHuase();
            }
        }
    }
    #endregion

    #region 内部方法
    /// <summary>
    /// Maps value ranges to 1 through 4, and anything 41 or above to 0. For example 7 gives 1, 8
    /// gives 2, 25 gives 3, 40 gives 4 and 41 gives 0; negative values also give 1.
    /// </summary>
    void updateHuase()
    {
        if (paiVal < 8)
        {
            huase = 1;
        }
        else if (paiVal < 19)
        {
            huase = 2;
        }
        else if (paiVal < 30)
        {
            huase = 3;
        }
        else if (paiVal < 41)
        {
            huase = 4;
        }
        else
        {
            huase = 0;
        }
    }
    #endregion

    #region  外部调用
    public bool TurnRound
    {
        get { return isBack; }
        set
        {
            // Acts only on a change, so setting the same value again leaves the child's rotation
            // alone.
            if (isBack != value)
            {
                isBack = value;
                if (isBack)  // 背面
                {
                    // Face-down pose; the face-up pose below matches the one Init writes.
                    rendTrans.localRotation = Quaternion.Euler(0, 0, -90);
                }
                else
                {
                    rendTrans.localRotation = Quaternion.Euler(0, -180, 90);
                }
            }
        }
    }

    public bool ISelected
    {
        get { return isSelect; }
        set
        {

            if (isSelect != value)
            {
                isSelect = value;
                if (isSelect)
                {
                    // Selection moves only the render child, so the root position and any tween
                    // running on it are unaffected.
                    rendTrans.localPosition = new Vector3(0, 0, -0.06f);
                   

                }
                else
                {
                    rendTrans.localPosition = Vector3.zero;
                }
            }
        }
    }

    public bool Visible
    {
        // Reads activeSelf, so a tile under an inactive parent still counts as visible here.
        get { return objSelf.activeSelf; }
        set
        {
            if (objSelf.activeSelf != value)
            {
                objSelf.SetActive(value);
            }
            // Hiding always runs Init, even when the object was already inactive, so every hidden
            // tile is in reset state.
            if (!value)
            {
                Init();
            }


        }
    }
    /// <summary>
    /// Unlike Visible, hiding here skips Init and keeps all state.
    /// </summary>
    public void SetVisible(bool val)
    {
        objSelf.SetActive(val);
    }
    public bool To2D
    {
        set
        {
            // Visible is set first so that hiding resets the tile; the layer is applied to the
            // root and every child, markers included, only when showing.
            Visible = value;
            if (value)
            {
                SetLayer(tranSelf, statLayer2d);
            }
        }
    }

    public bool To3D
    {
        set
        {
            Visible = value;
            if (value)
            {
                SetLayer(tranSelf, statLayer3d);
            }
        }
    }

    #region UI 触发 通知外部牌已经被点击
    void OnPress(bool isPressed)
    {

        if (eventPai != null)
        {
            eventPai(this, isPressed ? 1 : 2);
        }

    }

    void OnDragOut()
    {
        if (eventPai != null)
        {
            eventPai(this, 2);
        }
    }

    void OnDragOver()
    {
        if (eventPai != null)
        {
            eventPai(this, 1);
        }

    }

    void OnDrop()
    {
        if (eventPai != null)
        {
            eventPai(this, 0);
        }
    }

    void OnClick()
    {
        if (eventPai != null)
        {
            eventPai(this, 0);
        }
    }

    void OnHover(bool isOver)
    {

    }

    #endregion
    /// <summary>
    /// Recursive, so every descendant at any depth gets the layer.
    /// </summary>
    void SetLayer(Transform transform, int tolayer)
    {
        transform.gameObject.layer = tolayer;
        int len = transform.childCount;
        if (len > 0)
        {
            for (int i = 0; i < len; i++)
            {
                SetLayer(transform.GetChild(i), tolayer);
            }
        }
    }


    /// <summary>
    /// Home position used by Init and by the MoveBack overloads that take no position.
    /// </summary>
    private Vector3 initPos;
    public Vector3 LocalPos
    {
        get { return initPos; }
        set
        {
            // Later sets are ignored even after Init, because nothing here clears bInit;
            // SetLocalPos replaces the value unconditionally.
            if (!bInit)
            {
                bInit = true;
                initPos = value;
            }

        }
    }

    public void SetLocalPos(Vector3 pos)
    {
        initPos = pos;
    }

    public void SetParent(Transform p, sbyte site)
    {
        tranSelf.parent = p;
        owner = site;
    }

    /// <summary>
    /// Restores the root to initPos with unit scale and identity rotation, hides all markers,
    /// clears from and the tile value, shows the face-up pose and disables input.
    /// </summary>
    void Init()
    {
        tranSelf.localPosition = initPos;
        tranSelf.localScale = new Vector3(1, 1, 1);
        tranSelf.localRotation = Quaternion.identity;

        aniSelf.enabled = false;

        if (objPiziFlg != null)
        {
            objPiziFlg.SetActive(false);
        }

        if (objLaiziFlg != null)
        {
            objLaiziFlg.SetActive(false);
        }

        if (objFangXiangFlg != null)
        {
            objFangXiangFlg.SetActive(false);
        }

        if (objTingFlg != null)
        {
            objTingFlg.SetActive(false);
        }

        // Written to the field, not to the From property, so no marker update runs here.
        from = -1;


        rendTrans.localPosition = Vector3.zero;
        // Set directly because the TurnRound setter below does nothing when isBack is already
        // false.
        rendTrans.localRotation = Quaternion.Euler(0, -180, 90);
        rendTrans.localScale = new Vector3(1, 1, 1);
        paiVal = 0;
        huase = -1;
        ISelected = false;
        TurnRound = false;

        ReColor();
        // Input stays off until a caller sets EventsEnable again.
        EventsEnable = false;
    }
    public void WakeUp()
    {
    }

    public void SetColor(MjColor col)
    {
        rendSelf.sharedMaterial = ResHelper.Self.GetMjMaterial(col);
    }
    public void ReColor()
    {
        rendSelf.sharedMaterial = ResHelper.Self.GetMjMaterial(MjColor.normal);
    }
    /// <summary>
    /// Hidden tiles skip the animation. The clip is added under its own name on each call before it
    /// plays; with benable true, a coroutine freezes it on its last frame once the clip length has
    /// passed.
    /// </summary>
    public void PlayAni(MjAni ani, bool benable)
    {
        if (Visible)
        {
            AnimationClip aniCli = ResHelper.Self.GetMjAni(ani);
            aniSelf.enabled = true;

            aniSelf.AddClip(aniCli, aniCli.name);

            aniSelf.Play(aniCli.name);

            if (benable)
            {
                StartCoroutine(aniEnable(aniSelf[aniCli.name], aniCli.length));
            }
        }



    }

    IEnumerator aniEnable(AnimationState ani, float time)
    {
        yield return new WaitForSeconds(time);
        if (ani != null)
        {
            ani.time = time;  // 设置到尾帧
            aniSelf.Sample(); // 采样体现
            aniSelf.enabled = false;  // 立刻关闭动画
        }
    }


    /// <summary>
    /// Tweens the local position only on a visible tile with a positive time; otherwise it snaps,
    /// since an inactive object does not advance a tween.
    /// </summary>
    public void MoveTo(Vector3 pos, float time)
    {
        if (time > 0 && Visible)
        {
            TweenPosition.Begin(objSelf, time, pos);
        }
        else
        {
            tranSelf.localPosition = pos;
        }
    }


    /// <summary>
    /// Sets the world position, not the local one, with no tween.
    /// </summary>
    public void MovePos(Vector3 pos)
    {
        tranSelf.position = pos;
    }

    public void MoveTo(Transform toTrans, float time)
    {
        if (time > 0 && Visible)
        {
            TweenTransform.Begin(objSelf, time, toTrans);
        }
        else
        {
            // The snap copies world position and rotation but assigns toTrans.localScale as this
            // object's local scale.
            tranSelf.position = toTrans.position;
            tranSelf.rotation = toTrans.rotation;
            this.transform.localScale = toTrans.localScale;
        }
    }

    public void MoveTo(Transform fromTrans, Transform toTrans, float time = 0)
    {
        if (time > 0 && Visible)
        {
            TweenTransform.Begin(objSelf, time, fromTrans, toTrans);
        }
        else
        {
            tranSelf.position = toTrans.position;
            tranSelf.rotation = toTrans.rotation;
            this.transform.localScale = toTrans.localScale;
        }
    }
    /// <summary>
    /// Returns to LocalPos with unit scale and identity rotation; only the position tween is given
    /// ease-in.
    /// </summary>
    public void MoveBack(float time = 0.3f)
    {
        if (time > 0 && Visible)
        {
            TweenPosition tp = TweenPosition.Begin(objSelf, time, LocalPos);
            tp.method = UITweener.Method.EaseIn;
            TweenScale ts = TweenScale.Begin(objSelf, time, new Vector3(1, 1, 1));
            TweenRotation tweenRotation = TweenRotation.Begin(objSelf, time, Quaternion.identity);
        }
        else
        {
            tranSelf.localPosition = LocalPos;
            tranSelf.localRotation = Quaternion.identity;
            tranSelf.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Both tweens wait delay seconds, but rotation is not tweened on this path, while the snap
    /// path below resets it.
    /// </summary>
    public void MoveBack(float time, float delay)
    {
        if (time > 0 && Visible)
        {
            UITweener tp = TweenPosition.Begin(objSelf, time, LocalPos);
            tp.method = UITweener.Method.EaseIn;
            tp.delay = delay;
            tp = TweenScale.Begin(objSelf, time, new Vector3(1, 1, 1));
            tp.method = UITweener.Method.EaseIn;
            tp.delay = delay;
        }
        else
        {
            tranSelf.localPosition = LocalPos;
            tranSelf.localRotation = Quaternion.identity;
            tranSelf.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Same as MoveBack(time), but toward an explicit position and without easing.
    /// </summary>
    public void MoveBack(Vector3 pos, float time)
    {
        if (time > 0 && Visible)
        {
            TweenPosition.Begin(objSelf, time, pos);
            TweenScale.Begin(objSelf, time, new Vector3(1, 1, 1));
            TweenRotation.Begin(objSelf, time, Quaternion.identity);
        }
        else
        {
            tranSelf.localPosition = pos;
            tranSelf.localRotation = Quaternion.identity;
            tranSelf.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// All three tweens get the same delay, so they start together.
    /// </summary>
    public void MoveBack(Vector3 pos, float time, float delay)
    {
        if (time > 0 && Visible)
        {
            TweenPosition.Begin(objSelf, time, pos).delay = delay;
            TweenScale.Begin(objSelf, time, new Vector3(1, 1, 1)).delay = delay;
            TweenRotation.Begin(objSelf, time, Quaternion.identity).delay = delay;
        }
        else
        {
            tranSelf.localPosition = pos;
            tranSelf.localRotation = Quaternion.identity;
            tranSelf.localScale = new Vector3(1, 1, 1);
        }
    }

    #endregion
}
