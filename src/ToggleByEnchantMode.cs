using UnityEngine;

/// <summary>
/// Shows only the objects for the current EnchantMain mode each time it is enabled. Every object in
/// the other two groups is deactivated. Without an EnchantMain instance nothing changes.
/// </summary>
public class ToggleByEnchantMode : MonoBehaviour
{
    public GameObject[] enchantObjects;
    public GameObject[] mixObjects;
    public GameObject[] ultimateEnchantObjects;
    
    private void OnEnable()
    {
        if (null == EnchantMain.instance)
            return;
            
        foreach (GameObject obj in enchantObjects)
        {
            obj.SetActive(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ENCHANT);
        }
        
        foreach (GameObject obj in mixObjects)
        {
            obj.SetActive(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.MIX);
        }

        foreach (GameObject obj in ultimateEnchantObjects)
        {
            obj.SetActive(EnchantMain.instance.mode == EnchantMain.ENCHANT_MODE.ULTIMATE_ENCHANT);
        }

    }
}
