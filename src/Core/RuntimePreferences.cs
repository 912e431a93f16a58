/*
 * Routes preference reads and writes either to Unity PlayerPrefs or, when RuntimeLaunch.IsQa is
 * set, to an in-memory dictionary backed by a JSON file in the launch's data directory. QaValues
 * loads that file lazily and reloads it whenever the computed path changes. Setters mark the cache
 * dirty only on real changes. Save writes at once, while the quit hook and the play-mode reset
 * flush pending QA changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace CallaDex.Core
{
    public static class RuntimePreferences
    { static string loadedPath; static Dictionary<string,string> values; static bool qaDirty;
      public static string StorageNamespace => RuntimeLaunch.Current.StorageNamespace;
      public static string Key(string key)=>RuntimeLaunch.Current.PreferenceKey(key);
      public static string QaFilePath => RuntimeLaunch.IsQa ? Path.Combine(RuntimeLaunch.Current.DataDirectory(Application.persistentDataPath),"preferences.json") : null;
      public static bool HasKey(string key)=>RuntimeLaunch.IsQa?QaValues().ContainsKey(key):PlayerPrefs.HasKey(key);
      public static string GetString(string key,string fallback="")=>RuntimeLaunch.IsQa?QaValues().TryGetValue(key,out string v)?v:fallback:PlayerPrefs.GetString(key,fallback);
      /// <summary>
      /// QA ints are stored as invariant-culture text, so "42" parses to 42, while a missing key or
      /// non-numeric text gives the fallback.
      /// </summary>
      public static int GetInt(string key,int fallback=0)=>RuntimeLaunch.IsQa?(int.TryParse(GetString(key),NumberStyles.Integer,CultureInfo.InvariantCulture,out int v)?v:fallback):PlayerPrefs.GetInt(key,fallback);
      /// <summary>
      /// In QA mode null is stored as an empty string, and writing an equal value leaves qaDirty
      /// untouched.
      /// </summary>
      public static void SetString(string key,string value){if(RuntimeLaunch.IsQa){var c=QaValues();string next=value??"";if(!c.TryGetValue(key,out string old)||old!=next){c[key]=next;qaDirty=true;}}else PlayerPrefs.SetString(key,value);}
      public static void SetInt(string key,int value){if(RuntimeLaunch.IsQa)SetString(key,value.ToString(CultureInfo.InvariantCulture));else PlayerPrefs.SetInt(key,value);}
      /// <summary>
      /// Dirty is set only if Remove actually found the key.
      /// </summary>
      public static void DeleteKey(string key){if(RuntimeLaunch.IsQa)qaDirty|=QaValues().Remove(key);else PlayerPrefs.DeleteKey(key);}
      /// <summary>
      /// Calling QaValues first ensures the cache and loadedPath exist even if nothing was read
      /// yet; the QA branch writes even when nothing changed.
      /// </summary>
      public static void Save(){if(!RuntimeLaunch.IsQa){PlayerPrefs.Save();return;}QaValues();SaveQaValues();}
      /// <summary>
      /// Skips when nothing is pending or no file was ever loaded; on quit a failed save is only
      /// logged.
      /// </summary>
      public static void FlushQaChangesOnExit(){if(!qaDirty||values==null||string.IsNullOrEmpty(loadedPath))return;try{SaveQaValues();}catch(PlayerPrefsException ex){Debug.LogWarning(ex.Message);}}

      static void SaveQaValues()
      {
          var document=new Document();
          foreach(var entry in values)document.entries.Add(new Entry{key=entry.Key,value=entry.Value});
          // The temp file gets a random name beside the target, so the full JSON is written before
          // it takes the target's place.
          string path=loadedPath,tmp=path+"."+Guid.NewGuid().ToString("N")+".tmp";
          // Replace swaps over an existing file and Move handles the first write; qaDirty clears
          // only after success, I/O errors are rethrown as PlayerPrefsException, and finally
          // removes any leftover temp file.
          try{Directory.CreateDirectory(Path.GetDirectoryName(path));File.WriteAllText(tmp,JsonUtility.ToJson(document));if(File.Exists(path))File.Replace(tmp,path,null);else File.Move(tmp,path);qaDirty=false;}
          catch(Exception ex) when(ex is IOException||ex is UnauthorizedAccessException||ex is System.Security.SecurityException){throw new PlayerPrefsException("QA 설정을 저장하지 못했습니다: "+ex.Message);}
          finally{try{if(File.Exists(tmp))File.Delete(tmp);}catch(IOException){}catch(UnauthorizedAccessException){}}
      }
      static Dictionary<string,string> QaValues()
      {
          // The cache is reused only while the path is unchanged; a different data directory
          // forces a reload.
          string path=QaFilePath;if(values!=null&&loadedPath==path)return values;
          var next=new Dictionary<string,string>(StringComparer.Ordinal);
          // Null entries and null keys are skipped, a later duplicate key overwrites an earlier
          // one, and null values become "".
          try{if(File.Exists(path)){var document=JsonUtility.FromJson<Document>(File.ReadAllText(path));if(document?.entries!=null)foreach(var entry in document.entries)if(entry!=null&&entry.key!=null)next[entry.key]=entry.value??"";}}
          catch(Exception ex) when(ex is IOException||ex is UnauthorizedAccessException||ex is ArgumentException){Debug.LogWarning("QA 설정을 읽지 못해 기본값으로 시작합니다: "+ex.Message);}
          // A failed read still installs an empty dictionary, so every lookup falls back to its
          // default.
          loadedPath=path;values=next;qaDirty=false;return values;
      }
      /// <summary>
      /// Removing before adding keeps exactly one quit subscription across repeated initialisation.
      /// </summary>
      [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]static void InstallQuitSave(){Application.quitting-=FlushQaChangesOnExit;Application.quitting+=FlushQaChangesOnExit;}
      /// <summary>
      /// Flushes changes left from a previous play session before clearing the cache, so the next
      /// access reloads from disk.
      /// </summary>
      [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]static void ResetForPlay(){FlushQaChangesOnExit();loadedPath=null;values=null;qaDirty=false;}
      [Serializable]sealed class Entry{public string key,value;}
      [Serializable]sealed class Document{public List<Entry> entries=new List<Entry>();}
    }
}
