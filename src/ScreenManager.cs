/*
 * Keeps a back stack of GUI screens instantiated from prefabs and a growing pool of audio sources
 * for sounds. SwitchScreen gets a cached or newly created screen by name and pushes the previous
 * one; MoveScreenBack pops, optionally unwinding to a named screen. Subclasses hook
 * OnSwitchScreen, PlayMusic and IsSoundOn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using utils;

class ScreenManager : ExtMonoBeh
{
   [SerializeField]
   protected string PrefabFolder = "screens";

   [SerializeField]
   protected string StartScreen;

   public static ScreenManager CurManager { get; protected set; }

   protected GuiScreen CreateScreen(string scrName)
   {
      // Tries the configured folder, then the default screens folder; if both fail it logs and
      // returns null, which callers check.
      var scr = Resources.Load<GameObject>(PrefabFolder + "/" + scrName);

      if (scr == null)
         scr = Resources.Load<GameObject>("screens/" + scrName);

      if (scr == null)
      {
         Debug.LogError("screen not found: screens/" + scrName);
         return null;
      }

      var go = Utils.Clone(scr, this.transform);
      var rs = go.GetComponent<GuiScreen>();

      rs.name = scrName;
      rs.Visible = true;

      _screens.Add(rs);
      return rs;
   }

   public GuiScreen GetScreen(string scrName)
   {
      for (int i = 0; i < _screens.Count; ++i)
      {
         if (_screens[i].name == scrName)
            return _screens[i];
      }
      return CreateScreen(scrName);
   }

   public void SwitchScreen(string args)
   {
      // Format is "name [param [number]]", e.g. "shop items 3" shows shop with param items and n
      // from Utils.Parse("3"), while "_back_ menu" unwinds to menu.
      string[] data = args.Split(' ');
      string param = data.Length > 1 ? data[1] : string.Empty;
      int n = data.Length > 2 ? Utils.Parse(data[2]) : 0;

      if (data[0] == "_back_")
      {
         MoveScreenBack(param);
         return;
      }

      var rs = GetScreen(data[0]);
      if (rs == null)
         return;

      if (_curScreen != null)
      {
         // The outgoing screen is hidden only when the incoming one's IsOver is false; either way
         // it is pushed for back navigation.
         if(!rs.IsOver)
            _curScreen.OnHide();

         _stack.Push(_curScreen);
      }

      _curScreen = rs;
      _curScreen.SetShowParams(param, n);
      _curScreen.Show();

      OnSwitchScreen();
   }

   protected virtual void OnSwitchScreen()
   {
   }

   public void MoveScreenBack(string toScreen = "")
   {
      _curScreen.OnHide();

      if (_stack.Count == 0)
         return;

      _curScreen = _stack.Pop();
      // Each non-matching popped screen gets OnHide in the recursion; if none matches, the stack
      // empties and the last popped screen is left current but hidden.
      if (string.IsNullOrEmpty(toScreen) || _curScreen.name == toScreen)
      {
         _curScreen.Show();
         OnSwitchScreen();
      }
      else MoveScreenBack(toScreen);
   }

   public bool IsStackEmpty { get { return _stack.Count == 0; } }

   public GuiScreen CurScreen { get { return _curScreen; } }

   public virtual void PlayMusic(string theme) { }

   readonly List<GuiScreen> _screens = new List<GuiScreen>();
   readonly Stack<GuiScreen> _stack = new Stack<GuiScreen>();
   GuiScreen _curScreen;
   readonly List<AudioSource> _sounds = new List<AudioSource>();

   public virtual bool IsSoundOn() { return true; }

   public void PlaySound(string clip)
   {
      if (!IsSoundOn())
         return;

      var c = ResStorage.GetSound("sounds/" + clip);
      // Reuses the first idle source before adding another.
      for (int i = 0; i < _sounds.Count; ++i)
      {
         if (!_sounds[i].isPlaying)
         {
            _sounds[i].clip = c;
            _sounds[i].Play();
            return;
         }
      }


      _sounds.Add(gameObject.AddComponent<AudioSource>());
      _sounds[_sounds.Count-1].clip = c;
      _sounds[_sounds.Count-1].Play();
   }
}
