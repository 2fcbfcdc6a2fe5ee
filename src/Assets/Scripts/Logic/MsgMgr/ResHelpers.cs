/*
 * Caches Unity Resources assets by key. It hands out either the shared asset (meshes, clips,
 * materials, fonts, textures) or a fresh instance of a cached prefab. Each lookup loads on first
 * request and stores the result in a dictionary, so later calls skip Resources.Load; most caches
 * also store a missing asset as null and keep returning null. Sounds are grouped into lists of
 * variants so one name can yield a random clip, and LoadGameSoundFromCache replaces
 * underscore-keyed groups with clips supplied by the caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResHelper : MonoBehaviour
{
    private static ResHelper self = null;
    public static ResHelper Self
    {
        get
        {
            return self;
        }
    }
    void Awake()
    {
        // Keeps the first instance; a later ResHelper's Awake leaves Self unchanged.
        if (self == null)
        {
            self = this;
        }
    }

    Transform mjMesh = null;
    Dictionary<sbyte, Mesh> dicMeshes = new Dictionary<sbyte, Mesh>();
    Dictionary<MjAni, AnimationClip> dicAniClip = new Dictionary<MjAni, AnimationClip>();
    Dictionary<MjColor, Material> dicMjMat = new Dictionary<MjColor, Material>();

    public Mesh GetMjMesh(sbyte val)
    {
        if (mjMesh == null)
        {
            // The mesh prefab is instantiated once and kept as a lookup holder; each tile value
            // names a child whose mesh is read out.
            mjMesh = (Instantiate(Resources.Load("mjPrefabs/mjMeshes")) as GameObject).transform;
        }
        if (!dicMeshes.ContainsKey(val))
        {
            // Child names are the decimal value, so value 17 reads the child named 17.
            dicMeshes.Add(val, mjMesh.FindChild(val.ToString()).GetComponent<MeshFilter>().mesh);
        }
        return dicMeshes[val];
    }

    Object mjPrefab;
    Object pkPrefab;
    Object pkPrefabMini;
    public Majiang GetMajiang()
    {
        if (mjPrefab == null)
        {
            mjPrefab = Resources.Load("mjPrefabs/mj");
        }
        // The prefab is loaded once, but each call returns a new Majiang instance that the caller
        // owns.
        return (Instantiate(mjPrefab) as GameObject).GetComponent<Majiang>();
    }

    public AnimationClip GetMjAni(MjAni val)
    {
        if (!dicAniClip.ContainsKey(val))
        {
            // The clip path is the enum member's name under Animations; a null result is cached
            // too, so a missing clip is never looked up again.
            dicAniClip.Add(val, Resources.Load("Animations/"+val.ToString()) as AnimationClip);
        }
        return dicAniClip[val];
    }
    public Material GetMjMaterial(MjColor col)
    {
        if (!dicMjMat.ContainsKey(col))
        {
            dicMjMat.Add(col, Resources.Load("mjMaterial/" + col.ToString()) as Material);
        }
        return dicMjMat[col];
    }
    Dictionary<int, Object> dicFlgObj = new Dictionary<int, Object>();
    public GameObject GetMjFlg(int flg)
    {
        if (!dicFlgObj.ContainsKey(flg))
        {
            // The path is flg followed by the number, so 2 loads mjPrefabs/flg2; returns null when
            // no such prefab exists.
            dicFlgObj.Add(flg, Resources.Load("mjPrefabs/flg" + flg));
        }
        if (dicFlgObj[flg] != null)
        {
            return Instantiate(dicFlgObj[flg]) as GameObject;
        }
        return null;
    }

    Dictionary<string, Object> dicEffObj = new Dictionary<string, Object>();
    public GameObject GetEffect(string idx)
    {
        if (!dicEffObj.ContainsKey(idx))
        {
            dicEffObj.Add(idx, Resources.Load("mjPrefabs/eff_" + idx));
        }
        if (dicEffObj[idx] != null)
        {
            return Instantiate(dicEffObj[idx]) as GameObject;
        }
        return null;
    }

    #region
    Dictionary<string, List<AudioClip>> AllSound = new Dictionary<string, List<AudioClip>>();

    /// <summary>
    /// Tries a single clip at Sound/name first, and otherwise loads numbered variants name_1,
    /// name_2, name_3 until the first gap. Example: if name_1 and name_2 exist, the cached list
    /// holds two clips and each call picks one at random. If none exist, the empty list is cached
    /// and the call returns null.
    /// </summary>
    public AudioClip LoadSound(string name)
    {
        if (!AllSound.ContainsKey(name))
        {
            List<AudioClip> ret = new List<AudioClip>();
            AudioClip clip;

            clip = Resources.Load("Sound/" + name) as AudioClip;
            if (clip != null)
            {
                ret.Add(clip);
            }
            else
            {
                for (int i = 1; i < 4; ++i)
                {
                    clip = Resources.Load("Sound/" + name + "_" + i) as AudioClip;
                    if (clip != null)
                    {
                        ret.Add(clip);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            AllSound.Add(name, ret);

        }
        int count = AllSound[name].Count;
        if (count == 1)
        {
            return AllSound[name][0];
        }
        else if (count > 1)
        {
            // Random.Range with int bounds excludes the upper bound, so every index from 0 to
            // count-1 can be chosen.
            return AllSound[name][Random.Range(0, count)];
        }
        return null;
    }

    /// <summary>
    /// Drops every cached group whose key contains an underscore, then regroups the given clips. A
    /// name with an underscore loses its last two characters, so hu_2 joins the hu group. Clips are
    /// appended, so an existing key without an underscore gains the new clips alongside its old
    /// ones.
    /// </summary>
    public void LoadGameSoundFromCache(Object[] sounds)
    {
        List<string> delKeys = new List<string>();
        foreach (string key in AllSound.Keys)
        {
            if (key.Contains("_"))
            {
                delKeys.Add(key);
            }
        }

        foreach (string key in delKeys)
        {
            AllSound.Remove(key);
        }

        foreach (Object clip in sounds)
        {
            string shortname = clip.name;
            if (shortname.Contains("_"))
            {
                shortname = shortname.Substring(0, shortname.Length - 2);
            }
            if (!AllSound.ContainsKey(shortname))
            {
                List<AudioClip> ret = new List<AudioClip>();
                AllSound.Add(shortname, ret);
            }
            AllSound[shortname].Add(clip as AudioClip);
        }
    }
    #endregion
    #region
    public Dictionary<string, Object> AllParticle = new Dictionary<string, Object>();
    public GameObject LoadParticle(string name)
    {
        if (!AllParticle.ContainsKey(name))
        {
            AllParticle.Add(name, Resources.Load("Particle/" + name));
        }
        if (AllParticle[name] != null)
        {
            return Instantiate(AllParticle[name]) as GameObject;
        }
        return null;
    }
    #endregion

    #region
    public Dictionary<string, UIFont> AllFont = new Dictionary<string, UIFont>();
    public UIFont LoadFont(string name)
    {
        if (!AllFont.ContainsKey(name))
        {
            AllFont.Add(name, Resources.Load<UIFont>("Font/" + name));
        }
        if (AllFont[name] != null)
        {
            return AllFont[name];
        }
        return null;
    }
    Dictionary<string, Font> unityFont = new Dictionary<string, Font>();
    public Font GetUnityFont(string name)
    {
        // The name argument is not used; every call returns the one font at Font/Text.
        string fontName = "Text";
        if (!unityFont.ContainsKey(fontName))
        {
            unityFont.Add(fontName, Resources.Load("Font/" + fontName) as Font);
        }
        return unityFont[fontName];
    }
    #endregion

    #region
    public Dictionary<string, Texture2D> AllLoadImg = new Dictionary<string, Texture2D>();


    public Texture2D LoadUrlImg(string name)
    {
        Texture2D ret = null;
        // An empty name maps to the bundled default head image, cached under head_comm.
        if (name.Equals(string.Empty))
        {
            name = "head_comm";
            if (!AllLoadImg.ContainsKey(name))
            {
                AllLoadImg.Add(name, Resources.Load<Texture2D>("HeadImg/head_comm"));
            }
        }
        else if (!AllLoadImg.ContainsKey(name))
        {
            // Non-empty names are read through StreamHelper, and only a non-null texture is
            // cached, so a failed read is tried again on the next call.
            Texture2D tx = StreamHelper.Self.ReadPicStr(name);
            if (tx!=null)
            {
                AllLoadImg.Add(name, tx);
            }
           
        }
        if (AllLoadImg.ContainsKey(name))
        {
            ret = AllLoadImg[name];
        }
        return ret;

    }
    #endregion

    #region
    public Dictionary<string, Object> AllUiPrefabs = new Dictionary<string, Object>();
    /// <summary>
    /// Instantiates the prefab under root with an identity local transform and returns it inactive,
    /// leaving the caller to show it; returns null when the prefab does not exist.
    /// </summary>
    public GameObject LoadUi(string name, Transform root)
    {
        GameObject ret = null;
        if (!AllUiPrefabs.ContainsKey(name))
        {
            AllUiPrefabs.Add(name, Resources.Load("UIPrefabs/" + name));
        }
        if (AllUiPrefabs[name] != null)
        {
            ret = Instantiate(AllUiPrefabs[name]) as GameObject;
            ret.transform.parent = root;
            ret.transform.localPosition = Vector3.zero;
            ret.transform.localScale = Vector3.one;
            ret.transform.localRotation = Quaternion.identity;
            ret.SetActive(false);
        }
        return ret;
    }
    #endregion
}
