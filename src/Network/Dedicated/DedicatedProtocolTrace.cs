/*
 * Counts protocol envelopes per payload kind in four columns (sent, dropped, received, ignored)
 * plus a separate count of input that could not be parsed, all in static state shared by every
 * thread under one lock. A launch argument read at subsystem registration switches it on; while
 * off, each Record call returns without counting. Two reports read the counters: TakeDelta returns
 * only the change since its previous call, sorted by kind name, while Snapshot and Format give
 * cumulative totals busiest first, and WriteToFile saves Format's table to a newly created file.
 * Times are Stopwatch seconds and -1 means never.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using CallaDex.Network.Proto;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 봉투 종류별로 보냄·못보냄·받음·안씀 횟수를 센다.
    /// </summary>
    public static class DedicatedProtocolTrace
    {
        public const string LaunchArgument = "-protocol-trace";
        public const string EditorPrefKey = "CallaDex.Network.ProtocolTrace";
        /// <summary>
        /// Ignored envelopes are also counted as received, so the ignored column is a subset of the
        /// received one.
        /// </summary>
        public const string Legend = "보냄=소켓 큐에 넣음, 못보냄=연결이 없어 내보내지 못함, 받음=수신해 해석함, 안씀=수신했지만 반영하지 않음(받음에 포함)";
        public const string QuietInterval = "(이 구간 통신 없음)";

        /// <summary>
        /// Column indices into Counter arrays and Row; ColumnTitles is offset by one because its
        /// first entry heads the kind column.
        /// </summary>
        private const int SentColumn = 0;
        private const int DroppedColumn = 1;
        private const int ReceivedColumn = 2;
        private const int IgnoredColumn = 3;
        private const int ColumnCount = 4;

        private static readonly string[] ColumnTitles = { "종류", "보냄", "못보냄", "받음", "안씀" };
        /// <summary>
        /// Guards PerKind, firstSeenAt, unreadableCount and the contents of every Counter.
        /// </summary>
        private static readonly object Sync = new object();
        private static readonly Dictionary<Envelope.PayloadOneofCase, Counter> PerKind = new Dictionary<Envelope.PayloadOneofCase, Counter>();
        private static double firstSeenAt = -1d;

        /// <summary>
        /// Read without the lock, so a Record call racing SetEnabled may or may not be counted.
        /// </summary>
        private static volatile bool on;
        private static int unreadableCount;

        /// <summary>
        /// Raised by Reset before the counters are cleared and outside the lock.
        /// </summary>
        public static event Action Resetting;

        public static bool Enabled => on;

        public static void SetEnabled(bool value)
        {
            on = value;
        }

        public static double StartedAt
        {
            get
            {
                lock (Sync)
                {
                    return firstSeenAt;
                }
            }
        }

        public static bool HasActivity => StartedAt >= 0d;

        public static double ElapsedSeconds
        {
            get
            {
                double started = StartedAt;
                // Zero before anything has been recorded, otherwise seconds since the first
                // recorded event.
                return started < 0d ? 0d : Now - started;
            }
        }

        public static int Unreadable
        {
            get
            {
                lock (Sync)
                {
                    return unreadableCount;
                }
            }
        }

        public static bool IsRequested(IEnumerable<string> commandLine)
        {
            if (commandLine == null) return false;
            foreach (string argument in commandLine)
            {
                // Comparison is trimmed and case-insensitive, so " -Protocol-Trace " also switches
                // tracing on.
                if (argument != null && LaunchArgument.Equals(argument.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ApplyLaunchSwitch()
        {
            // Handlers are cleared before Reset so that handlers left from an earlier play session
            // in the same domain are not invoked.
            Resetting = null;
            Reset();
            on = IsRequested(global::System.Environment.GetCommandLineArgs()) || EditorMenuChecked();
        }

        private static bool EditorMenuChecked()
        {
            return false;
        }

        public static void RecordSent(Envelope.PayloadOneofCase kind)
        {
            if (on) Bump(kind, SentColumn);
        }

        public static void RecordDropped(Envelope.PayloadOneofCase kind)
        {
            if (on) Bump(kind, DroppedColumn);
        }

        public static void RecordReceived(Envelope.PayloadOneofCase kind)
        {
            if (on) Bump(kind, ReceivedColumn);
        }

        public static void RecordIgnored(Envelope.PayloadOneofCase kind)
        {
            if (on) Bump(kind, IgnoredColumn);
        }

        public static void RecordUnreadable()
        {
            if (!on) return;
            double now = Now;
            lock (Sync)
            {
                if (firstSeenAt < 0d) firstSeenAt = now;
                unreadableCount++;
            }
        }

        /// <summary>
        /// Now is read before taking the lock; received updates the inbound time, sent and dropped
        /// the outbound time, and ignored neither.
        /// </summary>
        private static void Bump(Envelope.PayloadOneofCase kind, int column)
        {
            double now = Now;
            lock (Sync)
            {
                if (firstSeenAt < 0d) firstSeenAt = now;
                if (!PerKind.TryGetValue(kind, out Counter counter))
                {
                    counter = new Counter();
                    PerKind[kind] = counter;
                }

                counter.Totals[column]++;
                if (column == ReceivedColumn)
                {
                    counter.LastInboundAt = now;
                    return;
                }

                if (column != IgnoredColumn) counter.LastOutboundAt = now;
            }
        }

        /// <summary>
        /// Each Counter keeps Reported as the baseline of the last call; e.g. Totals sent 10 and
        /// Reported 7 yields 3 and moves Reported to 10, and a kind with no change in any column is
        /// left out.
        /// </summary>
        public static List<Row> TakeDelta()
        {
            var rows = new List<Row>();
            // One delta array is reused for every kind; Row copies the values into its own fields,
            // so earlier rows are not altered.
            var delta = new int[ColumnCount];
            lock (Sync)
            {
                foreach (KeyValuePair<Envelope.PayloadOneofCase, Counter> pair in PerKind)
                {
                    Counter counter = pair.Value;
                    bool changed = false;
                    for (int i = 0; i < ColumnCount; i++)
                    {
                        delta[i] = counter.Totals[i] - counter.Reported[i];
                        counter.Reported[i] = counter.Totals[i];
                        changed |= delta[i] != 0;
                    }

                    if (changed) rows.Add(new Row(pair.Key, delta, counter.LastOutboundAt, counter.LastInboundAt));
                }
            }

            // Ordered by the ordinal text of the payload kind name.
            rows.Sort(CompareKindNames);
            return rows;
        }

        /// <summary>
        /// Each row becomes the kind name followed by its nonzero columns in brackets; e.g. sent 3
        /// and ignored 1 give the kind, then the sent title with 3 and the ignored title with 1,
        /// while an empty list returns QuietInterval.
        /// </summary>
        public static string FormatDelta(IReadOnlyList<Row> rows)
        {
            if (rows == null || rows.Count == 0) return QuietInterval;

            var parts = new string[rows.Count];
            var cells = new List<string>(ColumnCount);
            for (int i = 0; i < rows.Count; i++)
            {
                Row row = rows[i];
                cells.Clear();
                AddCell(cells, ColumnTitles[1], row.Sent);
                AddCell(cells, ColumnTitles[2], row.Dropped);
                AddCell(cells, ColumnTitles[3], row.Received);
                AddCell(cells, ColumnTitles[4], row.Ignored);
                parts[i] = row.Kind + "[" + string.Join(", ", cells) + "]";
            }

            return string.Join(" ", parts);
        }

        private static void AddCell(List<string> cells, string title, int value)
        {
            if (value != 0) cells.Add(title + " " + Number(value));
        }

        public static void Reset()
        {
            Resetting?.Invoke();
            lock (Sync)
            {
                // Dropping the counters also drops the Reported baselines, so the next TakeDelta
                // counts from zero.
                PerKind.Clear();
                firstSeenAt = -1d;
                unreadableCount = 0;
            }
        }

        public static List<Row> Snapshot()
        {
            List<Row> rows;
            lock (Sync)
            {
                rows = new List<Row>(PerKind.Count);
                foreach (KeyValuePair<Envelope.PayloadOneofCase, Counter> pair in PerKind)
                {
                    Counter counter = pair.Value;
                    // Row copies the values out of Totals, so later Bump calls do not change a
                    // returned snapshot.
                    rows.Add(new Row(pair.Key, counter.Totals, counter.LastOutboundAt, counter.LastInboundAt));
                }
            }

            // Ordered by Total, which leaves out Ignored, with ties broken by kind name.
            rows.Sort(CompareBusiestFirst);
            return rows;
        }

        public static string Format()
        {
            List<Row> rows = Snapshot();
            var builder = new StringBuilder(64 + rows.Count * 40);
            // Header lines begin with '#', followed by a tab-separated title row and one row per
            // kind.
            builder.Append("# 전용 서버 통신 추적 (NETWORK_11)\n");
            builder.Append("# 경과 ").Append(ElapsedSeconds.ToString("F0", CultureInfo.InvariantCulture))
                .Append("초 · 종류 ").Append(Number(rows.Count))
                .Append(" · 해석 실패 ").Append(Number(Unreadable)).Append('\n');
            builder.Append("# ").Append(Legend).Append('\n');
            builder.Append(string.Join("\t", ColumnTitles)).Append('\n');
            foreach (Row row in rows)
            {
                builder.Append(row.Kind.ToString())
                    .Append('\t').Append(Number(row.Sent))
                    .Append('\t').Append(Number(row.Dropped))
                    .Append('\t').Append(Number(row.Received))
                    .Append('\t').Append(Number(row.Ignored))
                    .Append('\n');
            }

            if (rows.Count == 0) builder.Append("# (기록된 봉투 없음)\n");
            return builder.ToString();
        }

        /// <summary>
        /// Returns the path written, or null after logging a warning if any exception occurs.
        /// </summary>
        public static string WriteToFile(string folder)
        {
            try
            {
                using (StreamWriter writer = CreateUniqueWriter(folder, ".txt", out string path))
                {
                    writer.Write(Format());
                    return path;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("통신 추적 표를 파일로 쓰지 못했다: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The file name combines local time to the second, the process id and six random hex
        /// characters; CreateNew fails on an existing file, which is retried up to five attempts in
        /// all, while other IO errors and a fifth collision reach the caller, who owns the returned
        /// UTF-8 writer without BOM.
        /// </summary>
        public static StreamWriter CreateUniqueWriter(string folder, string extension, out string path)
        {
            Directory.CreateDirectory(folder);
            string stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
            string tag = ProcessTag();
            int attempt = 1;
            while (true)
            {
                string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
                path = Path.Combine(folder, "protocol-trace-" + stamp + "-" + tag + "-" + suffix + extension);
                try
                {
                    return new StreamWriter(new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Read), new UTF8Encoding(false))
                    {
                        NewLine = "\n"
                    };
                }
                catch (IOException) when (attempt < 5 && File.Exists(path))
                {
                    attempt++;
                }
            }
        }

        private static string ProcessTag()
        {
            try
            {
                // Falls back to p0 when the process id cannot be read.
                return "p" + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return "p0";
            }
        }

        public static double SecondsSince(double at)
        {
            // A never time of -1 stays -1 instead of becoming an elapsed time.
            return at < 0d ? -1d : Now - at;
        }

        /// <summary>
        /// Monotonic Stopwatch seconds, not wall time; only differences between two readings mean
        /// anything.
        /// </summary>
        public static double Now => (double)Stopwatch.GetTimestamp() / Stopwatch.Frequency;

        private static string Number(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static int CompareKindNames(Row left, Row right)
        {
            return string.CompareOrdinal(left.Kind.ToString(), right.Kind.ToString());
        }

        private static int CompareBusiestFirst(Row left, Row right)
        {
            // Positive when right has more traffic, which sorts larger totals first.
            int difference = right.Total - left.Total;
            return difference == 0 ? CompareKindNames(left, right) : difference;
        }

        /// <summary>
        /// Immutable copy of one kind's counts and its last outbound and inbound times.
        /// </summary>
        public readonly struct Row
        {
            internal Row(Envelope.PayloadOneofCase kind, int[] counts, double lastOutboundAt, double lastInboundAt)
            {
                Kind = kind;
                Sent = counts[SentColumn];
                Dropped = counts[DroppedColumn];
                Received = counts[ReceivedColumn];
                Ignored = counts[IgnoredColumn];
                LastOutboundAt = lastOutboundAt;
                LastInboundAt = lastInboundAt;
            }

            public Envelope.PayloadOneofCase Kind { get; }
            public int Sent { get; }
            public int Dropped { get; }
            public int Received { get; }
            public int Ignored { get; }
            public double LastOutboundAt { get; }
            public double LastInboundAt { get; }

            /// <summary>
            /// Ignored is excluded because those envelopes are already counted in Received.
            /// </summary>
            public int Total => Sent + Dropped + Received;

            /// <summary>
            /// Stays -1 when the kind has had neither outbound nor inbound activity.
            /// </summary>
            public double LastActivityAt => Math.Max(LastOutboundAt, LastInboundAt);
        }

        private sealed class Counter
        {
            /// <summary>
            /// Totals only grow; Reported holds the Totals values as of the last TakeDelta.
            /// </summary>
            public readonly int[] Totals = new int[ColumnCount];
            public readonly int[] Reported = new int[ColumnCount];
            public double LastOutboundAt = -1d;
            public double LastInboundAt = -1d;
        }
    }
}
