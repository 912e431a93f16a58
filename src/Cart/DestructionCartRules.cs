/*
 * Holds the destruction cart's tuning values. They are read through JsonUtility on the first
 * access to Current and cached for the rest of the run. Parse returns null when the
 * destructionCart object is missing or its kind is not 5. Load then logs an error and falls back
 * to built-in values.
 */
using System;
using UnityEngine;

namespace CallaDex.Cart {
/// <summary>파괴 수레 규칙 값. Resources/StageData/advance.json 의 destructionCart 에서 읽는다.</summary>
[Serializable] public sealed class DestructionCartRules {
 public int kind; public double chargeSeconds; public double upgradedChargeSeconds; public int radiusCells; public int upgradedRadiusCells; public double fuseSeconds; public float kingMoodDamage; public float enemyDamage;
 static DestructionCartRules? current;
 /// <summary>
 /// ??= runs Load only while nothing is cached, so the file is read at most once after a successful
 /// load.
 /// </summary>
 public static DestructionCartRules Current=>current??=Load();
 public double ChargeSeconds(bool upgraded)=>upgraded?upgradedChargeSeconds:chargeSeconds;
 public uint RadiusCells(bool upgraded)=>(uint)(upgraded?upgradedRadiusCells:radiusCells);
 [Serializable] sealed class AdvanceFile {public DestructionCartRules? destructionCart;}
 public static DestructionCartRules? Parse(string json) {var rules=JsonUtility.FromJson<AdvanceFile>(json)?.destructionCart; return rules!=null&&rules.kind==5?rules:null;}
 static DestructionCartRules Load() {
  var asset=Resources.Load<TextAsset>("StageData/advance");
  var rules=asset!=null?Parse(asset.text):null;
  if(rules!=null) return rules;
  UnityEngine.Debug.LogError("DestructionCartRules: Resources/StageData/advance.json 의 destructionCart 를 읽지 못해 정리본 6.2 값을 쓴다.");
  // Fallback values: a 180-second charge (120 when upgraded), and a radius of 1 cell (2 when
  // upgraded).
  return new DestructionCartRules{kind=5,chargeSeconds=180,upgradedChargeSeconds=120,radiusCells=1,upgradedRadiusCells=2,
   fuseSeconds=3,kingMoodDamage=50,enemyDamage=50};
 }
}
}
