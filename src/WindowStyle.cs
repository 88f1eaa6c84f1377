/*
 * Asset describing one window look: the WindowStyles key that GameWindowStyle matches on, a
 * background sprite and colors.
 */
using UnityEngine;
using System;

[Serializable]
public class WindowStyle : ScriptableObject
{
    public WindowStyles style;
    public Sprite backgroundSprite;
    public Color panelColor;
    public Color auxColor;
    public Color crystalColor;
    public Color dustColor;
}
