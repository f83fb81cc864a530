/*
 * Shows a modal error panel at system-alert depth with a single button. SetErrorMsg stores the
 * text and an optional callback, and the "desc" label gets the text at once if the panel is
 * visible, otherwise on the next OnShow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class ErrorMsgPanel : mygui2.SimplePanel
{
    private string _error_msg;
    private Action _callback;

    public ErrorMsgPanel()
        : base("panels/common_tips")
    {
        _depth = mygui2.UIDefs.PD_SYS_ALERT_8000;
        _show_mode = mygui2.ShowMode.Modal;
    }


    protected override void OnInit()
    {
        var btn2 = FindChild("btns_list/btn2");
        var btn3 = FindChild("btns_list/btn3");
        var btn1 = FindChild("btns_list/btn1");

        btn2.SetActive(false);
        btn3.SetActive(false);
        btn1.SetActive(true);
    }

    public void SetErrorMsg(string error, Action callback = null)
    {
        _error_msg = error;
        _callback = callback;
        // Only a visible panel is updated here; a hidden one picks up _error_msg in OnShow.
        if (Visible)
        {
            SetText("desc", _error_msg);
        }        
    }

    protected override void OnShow()
    {
        SetText("desc", _error_msg);
    }

    protected override void OnClick(string id)
    {
        if (id == "btn1")
        {
            // The callback is cleared after one run, so a later click fires nothing until
            // SetErrorMsg sets a new one.
            if (_callback != null)
            {
                _callback();
                _callback = null;
            }
            Hide();
        }
    }
}
