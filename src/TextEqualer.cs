/*
 * Gives every listed Text the same font size, the smallest one Unity's best fit picks for any of
 * them. Awake runs this once. EqualTexts clears a flag so the next Update runs it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TextEqualer : MonoBehaviour {

    public List<Text> Texts;

    private bool equaled;
    
    public void EqualTexts()
    {
        equaled = false;
    }

    private void Awake()
    {
        InternalEqualTexts();
    }

    private void InternalEqualTexts()
    {
        equaled = true;
        // Best fit is switched on and the cached generator is refilled, so fontSizeUsedForBestFit
        // holds a fresh result for each label's current rect.
        foreach (Text t in Texts){
            t.resizeTextForBestFit = true;
            t.cachedTextGenerator.Invalidate();
            
            Vector2 extents = t.rectTransform.rect.size;

			var settings = t.GetGenerationSettings(extents);
            t.cachedTextGenerator.Populate(t.text, settings);
        }
        
        int min = int.MaxValue;
        int minLimit = int.MaxValue;

        foreach (Text t in Texts)
        {
            if(t.cachedTextGenerator.fontSizeUsedForBestFit != 0 && t.cachedTextGenerator.fontSizeUsedForBestFit < min)
            {
                min = t.cachedTextGenerator.fontSizeUsedForBestFit;
            }

			if((minLimit > t.GetGenerationSettings(t.rectTransform.rect.size).resizeTextMinSize))
				minLimit = t.GetGenerationSettings(t.rectTransform.rect.size).resizeTextMinSize;
        }
        
        // For best-fit sizes 40, 32 and 0, the minimum is 32, since zero is skipped. A canvas
        // scale factor of 2 turns that into 16. The size is then raised to the smallest
        // resizeTextMinSize if that is larger. With no size found the labels are left as they are.
        if (min == int.MaxValue)
            return;

        min = (int)(min / GetComponentInParent<Canvas>().scaleFactor);
        
        if(min < minLimit)
            min = minLimit;

        foreach (Text t in Texts){
            t.resizeTextForBestFit = false;
            t.fontSize = min;
        }
    }
 
    private void Update()
    {
        if(!equaled)
            InternalEqualTexts();
    }

}
