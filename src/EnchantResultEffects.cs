/*
 * Shows one grade-selected effect object per array, hiding the one it last enabled, and HideAll
 * switches every object off.
 */
using UnityEngine;

public class EnchantResultEffects : MonoBehaviour
{
    public GameObject[] _resultEffects;
    public GameObject[] _mixResultEffects;

    public GameObject camera;
    /// <summary>
    /// Index last enabled by Show, or -1 before any call.
    /// </summary>
    private int _currentShowEffectId = -1;
    private int _currentMixShowEffectId = -1;

    public void Show(int characterGrade)
    {
        // Grade maps to index grade - 1, so grade 3 enables element 2; out-of-range grades change
        // nothing.
        if (characterGrade < 1 || _resultEffects.Length < characterGrade)
        {
            return;
        }

        if (_currentShowEffectId >= 0)
        {
            _resultEffects[_currentShowEffectId].SetActive(false);
        }

        _currentShowEffectId = characterGrade - 1;
        _resultEffects[_currentShowEffectId].SetActive(true);
    }

    public void ShowMix(int characterGrade)
    {

        // Mix grades start at 2, so element 0 is never enabled here; grade 2 enables element 1.
        if (characterGrade < 2 || _mixResultEffects.Length < characterGrade)
        {
            return;
        }

        if (_currentMixShowEffectId > 0)
        {
            _mixResultEffects[_currentMixShowEffectId].SetActive(false);
        }

        _currentMixShowEffectId = characterGrade - 1;
        _mixResultEffects[_currentMixShowEffectId].SetActive(true);
    }

    public void HideAll()
    {
        foreach (GameObject effect in _resultEffects)
        {
            effect.SetActive(false);
        }

        // Only the mix array and its entries are null-checked.
        if (_mixResultEffects != null)
        {
            foreach (GameObject effect in _mixResultEffects)
            {
                if (effect != null)
                {
                    effect.SetActive(false);
                }
            }
        }
    }
}
