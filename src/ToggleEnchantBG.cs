using UnityEngine;

public class ToggleEnchantBG : MonoBehaviour
{
    /// <summary>
    /// Keeps the enchant background active while this object is enabled, but only when an
    /// EnchantMain instance exists.
    /// </summary>
    private void OnEnable()
    {
        if( null == EnchantMain.instance )
            return;
        _uiEnchantBG.gameObject.SetActive(true);
    }


    void OnDisable()
    {
        if(null == EnchantMain.instance )
            return;
        _uiEnchantBG.gameObject.SetActive(false);
        
    }


    public GameObject _uiEnchantBG;

}
