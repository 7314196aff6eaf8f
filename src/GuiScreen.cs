using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of every screen: wires its buttons to OnBtnClick once before the first show, and switches
/// screens through the current ScreenManager.
/// </summary>
internal class GuiScreen : ExtMonoBeh {
    public bool IsOver;

    protected string ShowParam;
    protected int ShowN;

    private bool _started;
    private readonly List<GameObject> _nodes = new List<GameObject>();

    protected ScreenManager Manager {
        get { return ScreenManager.CurManager; }
    }

    protected virtual void OnStart() {
        foreach (ButtonAnims button in GetComponentsInChildren<ButtonAnims>(true)) {
            button.onClick.AddListener(() => OnBtnClick(button.name, button.Click));
        }
    }

    protected virtual void OnShow() {}

    public void Show() {
        if (!_started) {
            _started = true;
            OnStart();
        }
        Visible = true;
        OnShow();
    }

    public virtual void OnHide() {
        Visible = false;
    }

    public void SetShowParams(string param, int n) {
        ShowParam = param;
        ShowN = n;
    }

    protected virtual void OnBtnClick(string btn, ButtonAnims.ClickAction action) {
        if (action != null && !string.IsNullOrEmpty(action.Action)) {
            Manager.SwitchScreen(action.Action);
        }
    }

    protected void DelayedSwitch(string args, float seconds) {
        new TweenWait(seconds, arg0 => Manager.SwitchScreen(args)).DoAlive();
    }

    protected GameObject GetNode(string nodeName) {
        GameObject node = GetComponentsInChildren<Transform>(true).First(t => t.name == nodeName).gameObject;
        _nodes.Add(node);
        return node;
    }

    protected void HideNodes() {
        for (int i = 0; i < _nodes.Count; i++) {
            _nodes[i].SetActive(false);
        }
    }
}
