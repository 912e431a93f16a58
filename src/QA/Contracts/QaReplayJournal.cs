/*
 * Records command requests for one session and generation so a repeated request is answered from
 * its stored result instead of running again. Begin reserves a key built from the requester and
 * request id, and Complete stores that reservation's result. A later Begin or TryReadCompleted
 * with the same key and fingerprint returns it, while a different fingerprint under that key is a
 * conflict. All state is guarded by one lock, and either Close or a FailedExecutionEnded result
 * stops new reservations.
 */
using System; using System.Collections.Generic; using System.Globalization;
namespace CallaDex.QA.Contracts{
 public sealed class QaCompatibilityStamp{public string Contract{get;}public string NormalRules{get;}public string Content{get;}public QaContentPolicy Policy{get;}
  public QaCompatibilityStamp(string contract,string normalRules,string content,QaContentPolicy policy){Contract=QaContract.RequireFingerprint(contract);NormalRules=QaContract.RequireFingerprint(normalRules);Content=QaContract.RequireFingerprint(content);Policy=QaContract.RequireEnum(policy);}
  /// <summary>
  /// Equal only when all four fields match, and false for null.
  /// </summary>
  public bool Matches(QaCompatibilityStamp other)=>other!=null&&Contract==other.Contract&&NormalRules==other.NormalRules&&Content==other.Content&&Policy==other.Policy;}
 /// <summary>
 /// Key and Digest are set only by the journal. ForgetResult can null Result while Completed stays
 /// true.
 /// </summary>
 public sealed class QaReservation{public QaCommandRequest Request{get;}internal string Key{get;}internal string Digest{get;}internal bool Completed{get;set;}public QaCommandResult Result{get;internal set;}
  internal QaReservation(string key,string digest,QaCommandRequest request){Key=key;Digest=digest;Request=request;}}
 public sealed class QaReplayJournal{
  readonly Guid session;readonly ulong generation;readonly int capacity;
  readonly Dictionary<string,QaReservation>entries=new Dictionary<string,QaReservation>(StringComparer.Ordinal);
  readonly object gate=new object();
  bool closed,failedExecution;
  /// <summary>
  /// Capacity must be between 1 and 65536, and the journal accepts requests only from the given
  /// session and generation.
  /// </summary>
  public QaReplayJournal(QaContextStamp execution,int capacity=256){if(execution==null)throw new ArgumentNullException(nameof(execution));
   if(capacity<1||capacity>65536)throw new ArgumentOutOfRangeException(nameof(capacity));
   this.session=execution.SessionId;this.generation=execution.Generation;this.capacity=capacity;}
  public QaReplayDecision Begin(QaCommandRequest request,QaIdentity trustedRequester,out QaReservation reservation){
   if(request==null||!trustedRequester.IsValid)throw new ArgumentException("Request and trusted identity required.");
   // The key is the requester's string form, a slash and the invariant request id, so id 42 ends
   // in "/42" and the same id from two requesters gives two keys.
   var digest=request.Fingerprint();var endpointRequest=trustedRequester+"/"+request.RequestId.ToString(CultureInfo.InvariantCulture);
   lock(gate){
    reservation=null;
    if(closed||request.Context.SessionId!=session||request.Context.Generation!=generation)return QaReplayDecision.ClosedOrOtherExecution;
    if(entries.TryGetValue(endpointRequest,out var existing)){
     if(existing.Digest!=digest)return QaReplayDecision.Conflict;
     // A completed entry whose result was forgotten reports ResultForgotten. A still-pending entry
     // after a failed execution reports closed, because it can no longer be completed.
     reservation=existing;return existing.Completed?(existing.Result==null?QaReplayDecision.ResultForgotten:QaReplayDecision.Completed):
      failedExecution?QaReplayDecision.ClosedOrOtherExecution:QaReplayDecision.Pending;}
    if(failedExecution)return QaReplayDecision.ClosedOrOtherExecution;
    // Completed entries still count, so capacity limits the total requests this journal accepts.
    if(entries.Count>=capacity)return QaReplayDecision.BudgetExhausted;
    reservation=new QaReservation(endpointRequest,digest,request);entries.Add(endpointRequest,reservation);return QaReplayDecision.New;}}
  public bool Complete(QaReservation reservation,QaCommandResult result){if(reservation==null||result==null||result.Outcome==QaOutcome.Pending)return false;
   // The commit is refused if the journal is closed or failed, the reservation is unknown, already
   // completed, or belongs to another request id or context.
   lock(gate){if(closed||failedExecution||!entries.TryGetValue(reservation.Key,out var current)||!ReferenceEquals(current,reservation)||current.Completed||
     result.RequestId!=current.Request.RequestId||result.Context.AsValue().Canonical()!=current.Request.Context.AsValue().Canonical())return false;
    // A FailedExecutionEnded result marks the whole journal failed, after which Begin reserves
    // nothing and Complete refuses every reservation.
    current.Result=result;current.Completed=true;failedExecution=result.Outcome==QaOutcome.FailedExecutionEnded;return true;}}
  public bool TryReadCompleted(QaCommandRequest request,QaIdentity requester,out QaCommandResult result){
   result=null;if(request==null||!requester.IsValid)return false;
   lock(gate){if(closed||request.Context.SessionId!=session||request.Context.Generation!=generation)return false;
    var key=requester+"/"+request.RequestId.ToString(CultureInfo.InvariantCulture);
    if(!entries.TryGetValue(key,out var current)||!current.Completed||current.Result==null||current.Digest!=request.Fingerprint())return false;
    result=current.Result;return true;}}
  public bool ForgetResult(QaReservation reservation){
   // The entry stays in place, so its key remains reserved and a later Begin reports
   // ResultForgotten instead of New.
   lock(gate){if(reservation==null||!entries.TryGetValue(reservation.Key,out var current)||!ReferenceEquals(current,reservation)||!current.Completed)return false;
    current.Result=null;return true;}
  }
  /// <summary>
  /// Clearing entries is paired with the closed flag, so every later Begin, Complete and
  /// TryReadCompleted refuses.
  /// </summary>
  public void Close(){lock(gate){closed=true;entries.Clear();}}
 }
}
