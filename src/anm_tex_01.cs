using UnityEngine;

public class anm_tex_01 : MonoBehaviour
{
    public int uvAnimationTileX = 8; //Here you can place the number of columns of your sheet.
    public int uvAnimationTileY = 8; //Here you can place the number of rows of your sheet.
    public float framesPerSecond = 24.0f; //Here you can place the speed of your animation


     void Update()
    {
        //Calculate index
        int index = (int)(Time.time * framesPerSecond);
        //Repeat when exhausting all frames
        index = index % (uvAnimationTileX * uvAnimationTileY);

        //Size of every tile
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        //split into horizontal and vertical index
        int uIndex = index % uvAnimationTileX;
        // Rows count from the top of the sheet. With an 8x8 sheet, frame 10 is column 2, row 1,
        // offset (0.25, 0.75).
        int vIndex = index / uvAnimationTileX;

        //build offset
        //v coordinate is the bottom of the image in opengl so we need to invert.
        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);

        // Reading .material gives this renderer its own material copy, so other objects are
        // unaffected.
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
    }
}
