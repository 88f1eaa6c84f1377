/*
 * Rate prompt whose Show callback runs after the slide-out. RateGame opens the configured store
 * link and then closes the prompt.
 */
using System;
using Bravinor;
using SmartLocalization;
using UnityEngine;

public class RateGamePopup : PopupBase
{
    private Action onClose;

    public void Show(Action onCloseIn)
    {
        onClose = onCloseIn;
        Appear();
    }

    public void Close()
    {
        Disappear(onClose);
    }

    public void RateGame()
    {
		Application.OpenURL(BuildConfigurator.Instance.Common.RateUri);
        Close();
    }
}
