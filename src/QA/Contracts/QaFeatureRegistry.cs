/*
 * Holds the registered QA feature providers and routes queries, initial-state requests and
 * commands to them after checking the execution context. The constructor registers each provider
 * under the id its descriptor reports, rejects handler ids used twice, and requires every
 * supported action to have a matching handler. It then walks required-feature links depth-first to
 * reject missing features and cycles. Commands and initial states pass QaRequestGate, reserve the
 * request in a QaReplayJournal, call the provider and commit the result, so a repeated request
 * gets its stored result instead of running again.
 */
using System; using System.Collections.Generic; using System.Collections.ObjectModel; using System.Linq;
namespace CallaDex.QA.Contracts{
 public sealed class QaFeatureRegistry{
  /// <summary>
  /// Maps a feature id, compared ordinally, to the binding whose provider described it.
  /// </summary>
  readonly Dictionary<string,QaProviderBinding>bindings=new Dictionary<string,QaProviderBinding>(StringComparer.Ordinal);
  public IReadOnlyList<QaFeatureDescriptor>Features{get;}public string Fingerprint{get;}
  public bool IsDestination(string feature)=>bindings.TryGetValue(feature,out var b)&&b.Provider is IQaDestinationProvider;
  public bool HasEnteredDestination(string feature,QaValue arguments)=>bindings.TryGetValue(feature,out var b)&&b.Provider is IQaDestinationProvider p&&p.HasEntered(arguments);
  /// <summary>
  /// An issue is produced for each AfterAttemptReset operation whose provider does not implement
  /// IQaMaintenanceInitialState. The dictionary indexer throws KeyNotFoundException for a feature
  /// id that is not registered.
  /// </summary>
  public QaValidation InspectMaintenancePlan(IEnumerable<QaPlannedOperation>operations)=>new QaValidation(operations.Where(o=>o.Phase==QaPhase.AfterAttemptReset&&!(bindings[o.Action.Reference.FeatureId].Provider is IQaMaintenanceInitialState))
   .Select(o=>new QaIssue("maintenance-initial",o.Id,"이 초기 조건은 스테이지가 필요한 기능이며 정비 직접 진입에서는 지원하지 않습니다.")));
  /// <summary>
  /// Returns false when QA is disabled, the receipt is null, the feature is unknown or its provider
  /// does not observe scenarios.
  /// </summary>
  public bool HasObservedScenario(string feature,QaValue receipt,QaExecutionContext context)=>context?.QaEnabled==true&&receipt!=null&&bindings.TryGetValue(feature,out var b)&&b.Provider is IQaScenarioObserver p&&p.HasObserved(receipt,context);
  public string ScenarioObservationFailure(string feature,QaValue receipt,QaExecutionContext context){if(context?.QaEnabled==true&&bindings.TryGetValue(feature,out var b)&&b.Provider is IQaScenarioObserver p)return p.ObservationFailure(receipt,context);return"시나리오 관찰 처리자가 없습니다.";}
  public QaFeatureRegistry(string fingerprint,IEnumerable<QaProviderBinding>providers){Fingerprint=QaContract.RequireFingerprint(fingerprint);
   var list=new List<QaFeatureDescriptor>();var handlers=new HashSet<string>(StringComparer.Ordinal);
   foreach(var binding in providers??throw new ArgumentNullException(nameof(providers))){var descriptor=binding.Provider.Describe();
    if(descriptor==null||!bindings.TryAdd(descriptor.Id,binding))throw new ArgumentException("Duplicate/null feature.");list.Add(descriptor);
    foreach(var handler in binding.QueryHandlers.Concat(binding.InitialStateHandlers).Concat(binding.CommandHandlers))
     if(!handlers.Add(handler))throw new ArgumentException("Handler registered more than once: "+handler);
    // Each action needs as many support entries as QaEnvironment has values.
    foreach(var a in descriptor.Actions){if(a.Support.Count!=Enum.GetValues(typeof(QaEnvironment)).Length)throw new ArgumentException("Declare every execution environment: "+a.Reference);
     // A Supported entry must name a handler from the list for its kind. Queries accept any
     // lifetime, initial states only LaunchOnce, and commands only OneShot, because && binds
     // tighter than || here.
     foreach(var s in a.Support)if(s.State==QaSupportState.Supported&&!(a.Kind==QaOperationKind.Query?binding.QueryHandlers.Contains(s.HandlerId):a.Kind==QaOperationKind.InitialState&&a.Lifetime==QaLifetime.LaunchOnce&&binding.InitialStateHandlers.Contains(s.HandlerId)||a.Kind==QaOperationKind.Command&&a.Lifetime==QaLifetime.OneShot&&binding.CommandHandlers.Contains(s.HandlerId)))
      throw new ArgumentException("Supported action has no compiled handler: "+a.Reference);}
   }Features=new ReadOnlyCollection<QaFeatureDescriptor>(list.OrderBy(f=>f.Id,StringComparer.Ordinal).ToArray());
   // The dependency walk runs only after Features is set, because Visit reads it.
   var visiting=new HashSet<string>();var done=new HashSet<string>();foreach(var f in Features)Visit(f.Id,visiting,done);}
  /// <summary>
  /// "done" holds features already checked and "visiting" holds the current path. A required id
  /// with no binding fails here.
  /// </summary>
  void Visit(string id,HashSet<string>visiting,HashSet<string>done){if(done.Contains(id))return;if(!bindings.ContainsKey(id))throw new ArgumentException("Missing required feature: "+id);
   // Meeting an id still on the path is a cycle. For example, if A requires B and B requires A,
   // then Visit(A) adds A, Visit(B) adds B, and the nested Visit(A) fails this Add.
   if(!visiting.Add(id))throw new ArgumentException("Feature dependency cycle: "+id);
   foreach(var action in Features.Single(f=>f.Id==id).Actions)foreach(var dependency in action.RequiredFeatures)Visit(dependency,visiting,done);visiting.Remove(id);done.Add(id);}
  /// <summary>
  /// Checks run in order: contract fingerprint, known query action, environment support, available
  /// handler and feature, phase, context and authority, dependencies. The first failure throws
  /// InvalidOperationException.
  /// </summary>
  public QaQuerySnapshot Query(QaActionReference request,QaExecutionContext context){if(context==null||!context.QaEnabled||context.ContractFingerprint!=Fingerprint)throw new InvalidOperationException("QA execution/contract mismatch.");
   var feature=Features.FirstOrDefault(f=>f.Id==request.FeatureId);var action=feature?.Actions.FirstOrDefault(a=>a.Reference.Equals(request));if(action==null||action.Kind!=QaOperationKind.Query)throw new InvalidOperationException("Unknown query or old preset version; migration/reselection required.");
   // Single throws unless there is exactly one support entry for the current environment.
   var support=action.Support.Single(s=>s.Environment==context.Environment);if(support.State!=QaSupportState.Supported)throw new InvalidOperationException(support.Reason);
   if(!context.AvailableHandlers.Contains(support.HandlerId)||!context.AvailableFeatures.Contains(feature.Id))throw new InvalidOperationException("Query handler/feature is unavailable in this execution.");
   if(!action.Phases.Contains(context.Phase)||!context.Stamp.Matches(context.Stamp,action.RequiredContext)||
    action.Site==QaExecutionSite.Authority&&!context.IsAuthorityExecutor)throw new InvalidOperationException("Query phase/context/authority mismatch.");
   foreach(var dependency in action.RequiredFeatures)if(!context.AvailableFeatures.Contains(dependency))throw new InvalidOperationException("Unavailable feature: "+dependency);
   // The provider's snapshot must name this feature and match the execution's stamp, or it is
   // refused.
   var result=bindings[feature.Id].Provider.Query(context);if(result==null||result.FeatureId!=feature.Id||!result.Context.Matches(context.Stamp,action.RequiredContext))
    throw new InvalidOperationException("Query returned a snapshot from another execution.");return result;}
  /// <summary>
  /// Provider ArgumentExceptions, including ArgumentNullException, become "initial-input" issues,
  /// and InvalidOperationExceptions become "initial-source" issues. Any other exception propagates
  /// to the caller.
  /// </summary>
  public QaValidation InspectInitial(QaActionDescriptor action,QaValue arguments,QaContentPolicy policy){
   if(action?.Kind==QaOperationKind.InitialState&&bindings.TryGetValue(action.Reference.FeatureId,out var binding)&&binding.Provider is IQaInitialStateProvider provider)
    try{return provider.InspectInitial(action.Reference,arguments,policy);}
    catch(ArgumentException exception){return new QaValidation(new[]{new QaIssue("initial-input","preset",exception.Message)});}
    catch(InvalidOperationException exception){return new QaValidation(new[]{new QaIssue("initial-source","preset",exception.Message)});}
   // Reached when the action is null, is not an initial state, belongs to an unregistered feature,
   // or its provider cannot inspect initial states.
   return new QaValidation(new[]{new QaIssue("initial-handler","preset","등록된 초기 조건 처리자가 없습니다.")});}
  public QaValidation InspectInitialPlan(IEnumerable<QaPlannedOperation>plan,IEnumerable<string>participants){
   // The plan and participant list are frozen once and shared by every validating provider, and
   // all of their issues are joined into one validation.
   var frozen=QaContract.Freeze(plan);var aliases=QaContract.Freeze(participants);return new QaValidation(bindings.Values.Select(b=>b.Provider)
    .OfType<IQaInitialPlanValidator>().SelectMany(provider=>provider.InspectInitialPlan(frozen,aliases).Issues));}
  /// <summary>
  /// Returns null when the command can run, and a user-facing reason otherwise. ReferenceEquals
  /// requires the exact descriptor instance held by this registry, not an equal copy.
  /// </summary>
  public string CommandUnavailable(QaActionDescriptor action,QaExecutionContext context){
   if(action==null||action.Kind!=QaOperationKind.Command||context?.QaEnabled!=true||context.ContractFingerprint!=Fingerprint||
    !bindings.TryGetValue(action.Reference.FeatureId,out var binding)||!Features.Single(f=>f.Id==action.Reference.FeatureId).Actions.Any(a=>ReferenceEquals(a,action)))return"현재 등록된 QA 명령이 아닙니다.";
   var support=action.Support.Single(s=>s.Environment==context.Environment);if(support.State!=QaSupportState.Supported)return support.Reason;
   if(action.Site==QaExecutionSite.Authority&&!context.IsAuthorityExecutor)return"공유 상태 변경은 방장만 실행합니다.";
   if(!action.Phases.Contains(context.Phase)||!context.Stamp.Matches(context.Stamp,action.RequiredContext)||
    !context.AvailableHandlers.Contains(support.HandlerId)||!context.AvailableFeatures.Contains(action.Reference.FeatureId)||
    action.RequiredFeatures.Any(f=>!context.AvailableFeatures.Contains(f)))return"현재 장소·단계의 필수 준비가 완료되지 않았습니다.";
   // A provider without IQaCommandAvailability yields null, which means available. A thrown
   // exception becomes a reason string instead of escaping.
   try{return(binding.Provider as IQaCommandAvailability)?.CommandUnavailable(action.Reference,context);}
   catch(Exception exception){return"명령 지원 상태를 확인하지 못했습니다: "+exception.Message;}
  }
  public QaCommandResult ExecuteCommand(QaCommandRequest request,QaExecutionContext context,QaCaller caller,IQaInputSource inputs,QaReplayJournal journal){
   QaCommandResult reject(QaOutcome outcome,string message)=>new QaCommandResult(request.RequestId,outcome,request.Context,message);
   if(request==null||journal==null)throw new ArgumentNullException(nameof(request));var feature=Features.FirstOrDefault(f=>f.Id==request.Action.FeatureId);var action=feature?.Actions.FirstOrDefault(a=>a.Reference.Equals(request.Action));
   if(action?.Kind!=QaOperationKind.Command||action.Lifetime!=QaLifetime.OneShot)return reject(QaOutcome.RejectedUnchanged,"Unknown runtime command.");
   var validation=QaRequestGate.Inspect(request,action,context,caller,inputs);
   if(!validation.IsValid){
    // When every issue is "stale-target", an already completed run with the same fingerprint is
    // returned, so a retry after its targets changed still receives its original result.
    if(validation.Issues.All(i=>i.Code=="stale-target")&&journal.TryReadCompleted(request,caller.Identity,out var previous))return previous;
    return reject(QaOutcome.RejectedUnchanged,string.Join("; ",validation.Issues));
   }
   // The default label sits before New, but label order does not affect which case matches.
   switch(journal.Begin(request,caller.Identity,out var reservation)){
    case QaReplayDecision.Completed:return reservation.Result;
    case QaReplayDecision.Pending:return reject(QaOutcome.Pending,"The same command is still executing.");
    default:return reject(QaOutcome.RejectedUnchanged,"Request closed, conflicted or execution budget exhausted.");
    case QaReplayDecision.New:QaCommandResult completedResult;
     // Availability is checked again after the reservation is taken. The provider's result must
     // carry the same request id, the same context instance and a non-Pending outcome, otherwise
     // it is replaced by FailedExecutionEnded.
     try{var unavailable=CommandUnavailable(action,context);completedResult=unavailable==null?((IQaCommandProvider)bindings[action.Reference.FeatureId].Provider).ExecuteCommand(request,context):
       reject(QaOutcome.RejectedUnchanged,unavailable);if(completedResult==null||completedResult.RequestId!=request.RequestId||!ReferenceEquals(completedResult.Context,request.Context)||completedResult.Outcome==QaOutcome.Pending)throw new InvalidOperationException("Invalid synchronous command result.");}
     catch(Exception exception){completedResult=reject(QaOutcome.FailedExecutionEnded,exception.Message);}
     // If the journal refuses the commit, the caller gets FailedExecutionEnded instead of the
     // provider's result.
     return journal.Complete(reservation,completedResult)?completedResult:reject(QaOutcome.FailedExecutionEnded,"The command execution closed while committing its receipt.");}}
  /// <summary>
  /// Unlike commands, there is no stale-target replay here. Provider inspection runs before the
  /// reservation, the registry itself builds the Applied result, and a refused commit throws rather
  /// than returning.
  /// </summary>
  public QaCommandResult ExecuteInitial(QaCommandRequest request,QaExecutionContext context,QaCaller caller,IQaInputSource inputs,QaReplayJournal journal){
   QaCommandResult reject(QaOutcome outcome,string message)=>new QaCommandResult(request.RequestId,outcome,request.Context,message);
   if(request==null||journal==null)throw new ArgumentNullException(nameof(request));var feature=Features.FirstOrDefault(f=>f.Id==request.Action.FeatureId);
   var action=feature?.Actions.FirstOrDefault(a=>a.Reference.Equals(request.Action));var validation=QaRequestGate.Inspect(request,action,context,caller,inputs);
   if(!validation.IsValid)return reject(QaOutcome.RejectedUnchanged,string.Join("; ",validation.Issues));
   var initialValidation=InspectInitial(action,request.Arguments,context.ContentPolicy);if(!initialValidation.IsValid)return reject(QaOutcome.RejectedUnchanged,string.Join("; ",initialValidation.Issues));
   switch(journal.Begin(request,caller.Identity,out var reservation)){
    case QaReplayDecision.Completed:return reservation.Result;
    case QaReplayDecision.Pending:return reject(QaOutcome.Pending,"Initial state is already being applied.");
    default:return reject(QaOutcome.RejectedUnchanged,"Request was closed, conflicted or exceeded the execution budget.");
    case QaReplayDecision.New:QaCommandResult r;try{((IQaInitialStateProvider)bindings[action.Reference.FeatureId].Provider).ApplyInitial(request,context);r=reject(QaOutcome.Applied,"Initial state applied.");}
     catch(Exception e){r=reject(QaOutcome.FailedExecutionEnded,e.Message);}
     if(!journal.Complete(reservation,r))throw new InvalidOperationException("Initial-state result could not be committed.");return r;}}
 }
}
