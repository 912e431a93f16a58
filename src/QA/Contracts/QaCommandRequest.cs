/*
 * Builds an immutable QA command request whose constructor checks and copies each input, then
 * computes a fingerprint over every field. The fingerprint is computed once and cached, so
 * repeated calls to Fingerprint return the same digest that the replay journal compares for a
 * reused request id.
 */
using System; using System.Collections.Generic; using System.Linq;
namespace CallaDex.QA.Contracts{
 public sealed class QaCommandRequest{readonly string fingerprint;
  public uint SchemaVersion{get;}public ulong RequestId{get;}public QaActionReference Action{get;}public QaContextStamp Context{get;}public QaContentPolicy ContentPolicy{get;}
  public string ContractFingerprint{get;}public QaValue Arguments{get;}public IReadOnlyDictionary<string,QaBoundTarget>Targets{get;}public QaIdentity?LocalTarget{get;}
  public QaCommandRequest(ulong requestId,QaActionReference action,QaContextStamp context,QaContentPolicy contentPolicy,string contractFingerprint,QaValue arguments,IEnumerable<QaBoundTarget>targets=null,uint schemaVersion=1,QaIdentity?localTarget=null){
   // A request id of zero is rejected, and the action is copied into a new reference rather than
   // kept as passed.
   if(requestId==0)throw new ArgumentOutOfRangeException(nameof(requestId));RequestId=requestId;Action=new QaActionReference(action.FeatureId,action.ActionId,action.Version);
   Context=context??throw new ArgumentNullException(nameof(context));SchemaVersion=schemaVersion;ContentPolicy=QaContract.RequireEnum(contentPolicy);
   ContractFingerprint=QaContract.RequireFingerprint(contractFingerprint);if(arguments==null||arguments.Kind!=QaValueKind.Object)throw new ArgumentException("Arguments must be an immutable object.");Arguments=arguments;
   // A null target list is treated as empty, and targets are keyed by their alias.
   Targets=QaContract.FreezeMap((targets??Array.Empty<QaBoundTarget>()).Select(t=>new KeyValuePair<string,QaBoundTarget>(t.Alias,t)));
   // Every bound target must match this request's context for its own scope, or construction
   // fails.
   foreach(var target in Targets.Values)if(!target.Context.Matches(Context,target.Scope))throw new ArgumentException("Request target belongs to another context.");
   if(localTarget.HasValue&&!localTarget.Value.IsClient)throw new ArgumentException("Local target must identify a client, not a seat/entity.");LocalTarget=localTarget;
   // This must stay the last step, because the payload reads every property set above.
   fingerprint=FingerprintPayload().Fingerprint();}
  public string Fingerprint()=>fingerprint;
  /// <summary>
  /// Targets are ordered ordinally by alias, so the same targets given in a different order give
  /// the same fingerprint, and an absent local target is encoded as Null rather than left out.
  /// </summary>
  QaValue FingerprintPayload()=>QaValue.Map(new Dictionary<string,QaValue>{["schema"]=QaValue.Integer(SchemaVersion),["feature"]=QaValue.Text(Action.FeatureId),["action"]=QaValue.Text(Action.ActionId),["version"]=QaValue.Integer(Action.Version),["context"]=Context.AsValue(),["content"]=QaValue.Text(ContentPolicy.ToString()),["contract"]=QaValue.Text(ContractFingerprint),["args"]=Arguments,["local-target"]=LocalTarget.HasValue?QaValue.Text(LocalTarget.Value.ToString()):QaValue.Null,["targets"]=QaValue.List(Targets.OrderBy(t=>t.Key,StringComparer.Ordinal).Select(t=>t.Value.AsValue()))});}
}
