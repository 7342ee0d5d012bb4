/*
 * Editor helper that runs in edit mode. Inspector toggles act as one-shot buttons: one swaps one
 * font for another on every Text object, the other logs how many Text objects use each font.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontReplacer : MonoBehaviour {

    [Header("Replace")]
    [SerializeField] private bool replace;
    [SerializeField]
    private Font from;
    [SerializeField]
    private Font to;

    [Header("Find")]
    [SerializeField]
    private bool findAll;

    private void Update()
    {
        if (replace)
        {
            // Resetting the toggle makes the action run once per tick of the box.
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets.
            replace = false;
            var items = Resources.FindObjectsOfTypeAll(typeof(Text)) as Text[];
            foreach (var text in items)
            {
                if (text.font == from)
                {
                    text.font = to;
                }
            }
        }

        if (findAll)
        {
            findAll = false;
            var items = Resources.FindObjectsOfTypeAll(typeof(Text)) as Text[];
            var fonts = new Dictionary<Font, int>();
            foreach (var text in items)
            {
                if (!fonts.ContainsKey(text.font))
                    fonts.Add(text.font, 1);
                else
                    fonts[text.font]++;
            }

            foreach (var pair in fonts)
            {
                Debug.Log(pair.Key.name + ": " + pair.Value);
            }
        }
    }
}
