// NGUI stand-in (plain stand-in, no renderer): widgets keep their values, the grid lays its children out in a row,
// tweens jump to their end, atlases hand on to their replacement.

using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public int width = 100;
    public int height = 100;

    public Vector2 localSize {
        get { return new Vector2(width, height); }
    }

    public void SetDimensions(int w, int h) {
        width = w;
        height = h;
    }
}

public class UILabel : UIWidget {
    public string text = string.Empty;
}

public class UISprite : UIWidget {
    public string spriteName;
    public float fillAmount = 1f;
    public Color color = Color.white;
}

public class UITexture : UIWidget {
    public Texture mainTexture;
}

public class UIGrid : MonoBehaviour {
    public float cellWidth = 200f;
    /// <summary>
    /// Setting this has no effect by itself, because this stub grid has no Update; NGUI's grid
    /// checks the flag on its next Update, clears it and repositions.
    /// </summary>
    public bool repositionNow;

    public void Reposition() {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).gameObject.activeSelf) {
                transform.GetChild(i).localPosition = new Vector3(index * cellWidth, 0f, 0f);
                index++;
            }
        }
        repositionNow = false;
    }
}

public class TweenScale : MonoBehaviour {
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public void ResetToBeginning() {
        transform.localScale = from;
    }

    public void PlayForward() {
        transform.localScale = to;
    }
}

public class UISpriteData {
    public string name;
    public int x;
    public int y;
    public int width;
    public int height;
    public int borderLeft;
    public int borderRight;
    public int borderTop;
    public int borderBottom;
    public int paddingLeft;
    public int paddingRight;
    public int paddingTop;
    public int paddingBottom;
}

public class UIAtlas : Object {
    Material m_material;

    public UIAtlas replacement;
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public float pixelSize = 1f;

    public Material spriteMaterial {
        get { return replacement != null ? replacement.spriteMaterial : m_material; }
        set { m_material = value; }
    }

    public Texture texture {
        get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
    }

    /// <summary>
    /// The body is empty, so nothing is refreshed. NGUI's MarkAsChanged marks the widgets that use
    /// the atlas as changed, so they redraw.
    /// </summary>
    public void MarkAsChanged() {
    }
}

public class UICamera : MonoBehaviour {
}

public class UIAnchor : MonoBehaviour {
}

public static class NGUITools {
    /// <summary>The device's screen size; the host or a test sets it.</summary>
    public static Vector2 screenSize = new Vector2(1080f, 1920f);
}
