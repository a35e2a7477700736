// Stand-in of NGUI's UITexture: a texture widget; it keeps its widget values and the uvRect it shows.
using UnityEngine;

public class UITexture : UIWidget
{
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
