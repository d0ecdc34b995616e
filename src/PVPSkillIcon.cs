/*
 * Shows one skill icon. SetIcon loads the texture from the asset bundle by number and sizes it.
 * UpdateCooltime drives a slider mask, which Start resets to 0.
 */
using UnityEngine;

public class PVPSkillIcon : MonoBehaviour
{
    public UITexture     texture;
    public UISlider cooltimeMask;

    private void Start()
    {
        cooltimeMask.sliderValue = 0.0f;
    }

    public void SetIcon(int iconNumber,int textureSize)
    {
        texture.pivot = UIWidget.Pivot.TopLeft; // 해줘야지 돼지 않는다.

        Texture icon = AssetBundleLoader.Load( "ui/skillIcons/" + iconNumber + ".png", typeof(Texture) ) as Texture;
        texture.mainTexture = icon;
        // A textureSize of 0 keeps the image's own size, so a 64x64 image gets scale 64,64. Any
        // other value makes it a square of that size.
        if (textureSize == 0)
        {
            texture.transform.localScale = new Vector3((float)icon.width, (float)icon.height, 1f);
        }
        else
        {
            texture.transform.localScale = new Vector3((float)textureSize, (float)textureSize, 1f);
        }
    }

    public void UpdateCooltime( float delta )
    {
        cooltimeMask.sliderValue = delta;
    }
}
