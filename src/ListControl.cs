/*
 * Reuses and grows a list of child rows under this object, then sizes the object to fit them.
 * GetChild returns the existing child at an index, or instantiates a new row from a Resources
 * prefab. LoadData calls the handle to fill rows, which advances index and height by reference. It
 * then hides every child from the final index onward and sets the object's height to at least its
 * parent's height.
 */
using UnityEngine;

public class ListControl : MonoBehaviour
{
    #region Public Methods

    /// <summary>
    /// 获取子对象
    /// </summary>
    /// <param name="index"></param>
    /// <param name="prefab"></param>
    /// <returns></returns>
    public Transform GetChild(int index, string prefab)
    {
        Transform t;
        // A new row is appended at the end of the children, so callers should request indices in
        // order to keep index and sibling position matching.
        if (index >= gameObject.transform.childCount)
        {
            GameObject o    = Resources.Load(prefab) as GameObject;
            GameObject oo   = Instantiate(o);
            t               = oo.transform;
            t.SetParent(gameObject.transform);
            // SetParent keeps the world transform by default, so the scale is reset to 1 to undo
            // the parent's scaling.
            t.localScale    = new Vector3(1, 1, 1);
        }
        else
        {
            t               = gameObject.transform.GetChild(index);
        }

        return t;
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    /// <param name="handle"></param>
    public void LoadData(OnListLoad handle)
    {
        int index           = 0;
        float height        = 0;
        Transform child     = null;
        RectTransform rect  = gameObject.GetComponent<RectTransform>();
        float parent_height = gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta.y;

        handle(ref index, ref height);

        for (int i = index; i < gameObject.transform.childCount; i++)
        {
            child           = gameObject.transform.GetChild(i);
            child.gameObject.SetActive(false);
        }
        if (parent_height > height)
        {
            height          = parent_height;
        }
        rect.sizeDelta      = new Vector2(rect.sizeDelta.x, height);
        // Example: a content height of 500 in a parent of 300 gives y = (300 - 500) / 2 = -100.
        // When the content is no taller than the parent, height equals the parent's and y is 0.
        gameObject.transform.localPosition = new Vector3
            (gameObject.transform.localPosition.x, (parent_height - height) / 2, gameObject.transform.localPosition.z);
    }

    #endregion

}
