/*
 * Returns the first map JSON the builder produces. Candidates 0 to 31 share one five-second
 * window, and candidate 32 then gets a fresh five-second window of its own. If nothing is
 * accepted, it throws with every rejection reason.
 */
using System; using System.Collections.Generic; using System.Diagnostics;
namespace CallaDex.Stage{public static class EndlessGeneration{public const double CandidateSeconds=5,FallbackSeconds=5,LoadingSeconds=30;public const int FallbackCandidate=32;
/// <summary>
/// For example, if candidate 3 finishes building at 5.2 seconds, its JSON is discarded and the loop
/// jumps to 32. With replay set, both time checks are skipped, so only a thrown
/// InvalidOperationException rejects a candidate.
/// </summary>
public static string Select(Func<int,string> build,Func<double> seconds=null,bool replay=false,Action<int,string> rejected=null){Stopwatch watch=Stopwatch.StartNew();seconds=seconds??(() => watch.Elapsed.TotalSeconds);double started=seconds();var failures=new List<string>();for(int candidate=0;candidate<=FallbackCandidate;candidate++){bool fallback=candidate==FallbackCandidate;if(fallback)started=seconds();double budget=fallback?FallbackSeconds:CandidateSeconds;if(!replay&&seconds()-started>=budget){Record(candidate,fallback?"fallback-budget":"candidate-budget");if(fallback)break;candidate=FallbackCandidate-1;continue;}try{string json=build(candidate);if(!replay&&seconds()-started>=budget){Record(candidate,fallback?"fallback-budget":"candidate-budget");if(!fallback)candidate=FallbackCandidate-1;continue;}return json;}catch(InvalidOperationException error){Record(candidate,error.Message);}}throw new InvalidOperationException("무한 맵 생성 실패: "+string.Join(",",failures));void Record(int candidate,string reason){failures.Add(candidate+":"+reason);rejected?.Invoke(candidate,reason);}}
}
}
