/*
 * Contract for objects that load and save their state as JSON.
 */
using UnityEngine;
using utils;

public abstract class IWantSave
{
   public abstract void Load(JSONNode data);
   public abstract void Save(JSONNode data);

   public string WanterName { get; protected set; }
}
