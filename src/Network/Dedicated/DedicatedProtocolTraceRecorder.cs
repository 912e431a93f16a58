/*
 * Writes the dedicated-server trace counters to a log file and shows them in an in-game window.
 * The recorder opens its file on its first write, writes one line of the counts gained every
 * IntervalSeconds, and writes a final total when it closes. The view is opened and closed with
 * Ctrl+Shift+F3. While open, it rebuilds its text from DedicatedProtocolTrace and the active
 * session client every RedrawInterval. TrySpawn puts both components on one host object that
 * survives scene loads. The view reads the recorder's static CurrentPath and Folder. Once the
 * recorder has failed or closed, it writes nothing more for the rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using CallaDex.Core;

using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 전용 서버 통신 추적을 파일에 남긴다. 줄마다 10초 동안 늘어난 수를 적는다.
    ///   보냄  = 소켓 큐에 넣은 것.
    ///   못보냄 = 연결이 없어 내보내지 못한 것.
    ///   받음  = 수신해 해석한 것.
    ///   안씀  = 해석했지만 반영하지 않고 넘긴 것(받음에 포함).
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class DedicatedProtocolTraceRecorder : MonoBehaviour
    {
        /// <summary>
        /// The header line in EnsureWriter prints this value too, so the header and the real line
        /// spacing stay equal if it changes.
        /// </summary>
        public const float IntervalSeconds = 10f;
        public const string FolderName = "protocol-trace";

        /// <summary>
        /// This is null until the first line is written. EnsureWriter creates it, and Close or Fail
        /// disposes it and sets it back to null.
        /// </summary>
        StreamWriter writer;
        /// <summary>
        /// This holds the realtime clock at the moment the file opened. The "+Ns" offsets count
        /// from here, not from startup.
        /// </summary>
        double openedAt;
        float nextLineAt;
        /// <summary>
        /// The closed and failed flags only ever go from false to true. EnsureWriter refuses to
        /// open a file once either is set, so a run never reopens its log.
        /// </summary>
        bool closed;
        bool failed;

        public static string Folder
        {
            // The default path under persistentDataPath goes through
            // RuntimeLaunch.Current.DataDirectory, and that call's result is the folder used. The
            // view saves tables to the same place.
            get { return RuntimeLaunch.Current.DataDirectory(Path.Combine(Application.persistentDataPath, FolderName)); }
        }

        /// <summary>
        /// This is set only after a writer has been created. The view shows "no file yet" while it
        /// is null or empty.
        /// </summary>
        public static string CurrentPath { get; private set; }

        void OnEnable()
        {
            DedicatedProtocolTrace.Resetting += MarkReset;
            // The first line is checked for one full interval after enabling, not at once.
            nextLineAt = Time.unscaledTime + IntervalSeconds;
        }

        void OnDisable()
        {
            DedicatedProtocolTrace.Resetting -= MarkReset;
        }

        void Update()
        {
            if (Time.unscaledTime < nextLineAt) return;
            // The timer moves forward even when nothing is written, so a skipped check waits
            // another full interval instead of retrying every frame.
            nextLineAt = Time.unscaledTime + IntervalSeconds;
            if (closed || failed || !DedicatedProtocolTrace.Enabled) return;
            // With no traced activity, no line is written and the file is never created. An idle
            // session leaves no log.
            if (!DedicatedProtocolTrace.HasActivity) return;
            WriteInterval();
        }

        void OnApplicationQuit()
        {
            // Quitting and then being destroyed both call Close. The closed flag means only the
            // first reason appears in the summary.
            Close("게임 종료");
        }

        void OnDestroy()
        {
            Close("기록기 제거");
        }

        void MarkReset()
        {
            // A reset that happens before any file exists must not create one, so this returns
            // early when writer is null.
            if (writer == null || closed || failed) return;
            // The counts gathered up to this point are written first, so they are not lost behind
            // the boundary line.
            WriteInterval();
            WriteLine("---- 다시 세기: 아래 줄부터 계수기가 0 에서 다시 시작한다 ----");
        }

        void Close(string why)
        {
            if (closed) return;
            // The summary is written only when recording has not failed and something was traced.
            // WriteInterval may open the file here if no line had been written yet.
            if (!failed && DedicatedProtocolTrace.HasActivity)
            {
                WriteInterval();
                WriteLine(string.Empty);
                WriteLine("==== " + why + " · 누적 ====");
                WriteLine(DedicatedProtocolTrace.Format());
            }
            // The flag is set after the summary is written, because EnsureWriter refuses to work
            // once closed is true. Setting it earlier would drop the summary.
            closed = true;
            if (writer != null)
            {
                // Errors while closing are swallowed, and the writer reference is cleared either
                // way.
                try { writer.Dispose(); } catch (Exception) { /* 닫는 길 */ }
                writer = null;
            }
        }

        void WriteInterval()
        {
            if (!EnsureWriter()) return;
            // For example, if the file opened at realtime 30.0 and this runs at 52.4, since is
            // 22.4 and F0 prints "+22s".
            double since = Time.realtimeSinceStartupAsDouble - openedAt;
            WriteLine("+" + since.ToString("F0", CultureInfo.InvariantCulture) + "s " +
                      DedicatedProtocolTrace.FormatDelta(DedicatedProtocolTrace.TakeDelta()));
        }

        bool EnsureWriter()
        {
            // An existing writer is reused. After a failure or close, a new one is never made.
            if (writer != null) return true;
            if (failed || closed) return false;
            try
            {
                string reserved;
                // CreateUniqueWriter returns the writer and gives back the path it chose through
                // reserved. That path becomes CurrentPath.
                writer = DedicatedProtocolTrace.CreateUniqueWriter(Folder, ".log", out reserved);
                // AutoFlush pushes every line to the stream as soon as it is written, so the file
                // is up to date if the game stops abruptly.
                writer.AutoFlush = true;
                // The offset clock starts when the file is created, so the first line shows the
                // time since opening.
                openedAt = Time.realtimeSinceStartupAsDouble;
                CurrentPath = reserved;
                // The header goes straight to the writer. Any exception while writing it falls
                // into the catch below, just like a failure to create the file.
                writer.WriteLine("# 전용 서버 통신 기록 (NETWORK_11)");
                writer.WriteLine("# 줄마다 " + IntervalSeconds.ToString("F0", CultureInfo.InvariantCulture) +
                                 "초 동안 늘어난 수. 앞의 +Ns 는 이 파일을 연 뒤 흐른 시간이다.");
                writer.WriteLine("# 보냄=소켓 큐에 넣음, 못보냄=연결이 없어 내보내지 못함, " +
                                 "받음=수신해 해석함, 안씀=수신했지만 반영하지 않음(받음에 포함)");
                return true;
            }
            catch (Exception e)
            {
                // Any exception while opening the file or writing its header turns recording off
                // for the rest of the run.
                Fail(e);
                return false;
            }
        }

        void WriteLine(string line)
        {
            // This opens the file on demand. A write exception goes to Fail, which stops every
            // later write.
            if (!EnsureWriter()) return;
            try
            {
                writer.WriteLine(line);
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        void Fail(Exception exception)
        {
            // Only the first failure logs a warning. Later calls do nothing.
            if (failed) return;
            failed = true;
            Debug.LogWarning("통신 추적 기록을 파일에 쓰지 못해 기록을 멈춘다: " + exception.Message, this);
            // The writer is disposed and cleared here, so Close later finds nothing left to
            // dispose.
            try { if (writer != null) writer.Dispose(); } catch (Exception) { /* 닫는 길 */ }
            writer = null;
        }
    }

    /// <summary>
    /// 전용 서버 통신 추적 창. Ctrl+Shift+F3 로 열고 닫으며 창 하나를 직접 그린다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class DedicatedProtocolTraceView : MonoBehaviour
    {
        /// <summary>
        /// GUILayout.Window uses this id to tell the window apart across OnGUI calls.
        /// </summary>
        const int WindowId = 19985;
        const float WindowWidth = 600f;
        const float WindowHeight = 480f;
        const float EdgeGap = 12f;
        /// <summary>
        /// The text is rebuilt at most twice a second. Every OnGUI call between rebuilds draws the
        /// cached strings.
        /// </summary>
        const float RedrawInterval = 0.5f;
        const int TextSize = 13;
        const string Title = "전용 서버 통신 추적 · Ctrl+Shift+F3";

        /// <summary>
        /// Header, ColumnWidths and every row built in Rebuild all have six cells. DrawCells
        /// indexes columnOptions by cell position, so a row with more cells than widths would go
        /// out of range.
        /// </summary>
        static readonly string[] Header = { "종류", "보냄", "못보냄", "받음", "안씀", "최근" };
        static readonly float[] ColumnWidths = { 200f, 58f, 58f, 58f, 58f, 70f };

        /// <summary>
        /// This is the single live view. TrySpawn returns it, and OnDestroy clears it.
        /// </summary>
        static DedicatedProtocolTraceView current;
        /// <summary>
        /// These are static, so the width options are built once and shared by any later view.
        /// </summary>
        static GUILayoutOption[][] columnOptions;

        /// <summary>
        /// These are the string rows from the last Rebuild. Drawing reads only these and never
        /// queries the trace directly.
        /// </summary>
        readonly List<string[]> table = new List<string[]>();

        float redrawAt;
        Rect windowRect;
        /// <summary>
        /// The first OnGUI places the window. After that, the rect returned by GUILayout.Window
        /// keeps the user's dragged position.
        /// </summary>
        bool placed;
        Vector2 tableScroll;
        string overview = string.Empty;
        string connection = string.Empty;
        string replicas = string.Empty;
        string recording = string.Empty;
        string status = string.Empty;
        Font koreanFont;
        GUIStyle textStyle;
        GUIStyle numberStyle;
        GUIStyle buttonStyle;

        public bool IsOpen { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void CreateWhenTracing()
        {
            // This runs once after the first scene has loaded.
            TrySpawn();
        }

        /// <summary>
        /// 추적이 켜져 있을 때만 만든다. 이미 있으면 그것을 되돌려 준다.
        /// </summary>
        public static DedicatedProtocolTraceView TrySpawn()
        {
            // When tracing is off, nothing is created and null comes back.
            if (!DedicatedProtocolTrace.Enabled) return null;
            if (current != null) return current;
            GameObject host = new GameObject("Protocol Trace (dev)");
            // The host object survives scene loads and carries both the recorder and the view.
            DontDestroyOnLoad(host);
            host.AddComponent<DedicatedProtocolTraceRecorder>();
            current = host.AddComponent<DedicatedProtocolTraceView>();
            return current;
        }

        public static bool IsToggleChord(bool controlHeld, bool shiftHeld, bool f3PressedThisFrame)
        {
            // For example, Ctrl and Shift held while F3 goes down this frame gives true. Holding
            // F3 on later frames gives false, so one press toggles once.
            return f3PressedThisFrame && controlHeld && shiftHeld;
        }

        void OnDestroy()
        {
            if (current == this) current = null;
            // The font was made at runtime in PrepareStyles, so it is destroyed here along with
            // the view.
            if (koreanFont != null) Destroy(koreanFont);
        }

        void Update()
        {
            // If tracing is switched off, the window is forced shut and nothing is rebuilt.
            if (!DedicatedProtocolTrace.Enabled)
            {
                IsOpen = false;
                return;
            }
            // With no keyboard device, the toggle is skipped, but an open window still rebuilds.
            Keyboard keyboard = Keyboard.current;
            if (keyboard != null && IsToggleChord(keyboard.ctrlKey.isPressed, keyboard.shiftKey.isPressed,
                keyboard.f3Key.wasPressedThisFrame))
            {
                IsOpen = !IsOpen;
                status = string.Empty;
                // Setting redrawAt to zero makes the check below pass in this same Update, so
                // opening the window shows fresh data at once.
                redrawAt = 0f;
            }
            if (!IsOpen || Time.unscaledTime < redrawAt) return;
            redrawAt = Time.unscaledTime + RedrawInterval;
            Rebuild();
        }

        void Rebuild()
        {
            // All rows are replaced from a new Snapshot on every rebuild.
            table.Clear();
            foreach (DedicatedProtocolTrace.Row row in DedicatedProtocolTrace.Snapshot())
            {
                table.Add(new[]
                {
                    row.Kind.ToString(),
                    Whole(row.Sent),
                    Whole(row.Dropped),
                    Whole(row.Received),
                    Whole(row.Ignored),
                    SinceText(row.LastActivityAt)
                });
            }
            overview = "경과 " + DedicatedProtocolTrace.ElapsedSeconds.ToString("F0", CultureInfo.InvariantCulture) +
                       "초 · 종류 " + Whole(table.Count) + " · 해석 실패 " + Whole(DedicatedProtocolTrace.Unreadable) +
                       "\n보냄=소켓 큐에 넣음, 못보냄=연결이 없어 내보내지 못함, " +
                       "받음=수신해 해석함, 안씀=수신했지만 반영하지 않음(받음에 포함)";
            string path = DedicatedProtocolTraceRecorder.CurrentPath;
            recording = string.IsNullOrEmpty(path) ? "기록 파일: 아직 없음(첫 봉투가 오가면 만든다)" : "기록 파일: " + path;
            // Active may be null, and DescribeClient handles that case.
            DescribeClient(DedicatedSessionClient.Active);
        }

        void DescribeClient(DedicatedSessionClient client)
        {
            if (client == null)
            {
                // With no client, replicas is empty, so DrawWindow skips that label.
                connection = "전용 서버 세션 없음 - LAN·혼자 하기에서는 표가 비어 있다.";
                replicas = string.Empty;
                return;
            }
            // One builder is reused for both strings, with Clear between them.
            StringBuilder head = new StringBuilder(160);
            head.Append(client.IsConnected ? "[연결] " : "[연결 없음] ").Append(client.ServerUrl)
                .Append(" | 왕복 ").Append(client.LastRoundTripMs.ToString("F0", CultureInfo.InvariantCulture)).Append("ms")
                .Append(" | 처리 대기 ").Append(Whole(client.PendingIncoming))
                .Append(" | 처리 최장 ").Append(client.TakePumpWorstMs().ToString("F1", CultureInfo.InvariantCulture))
                .Append("ms");
            if (!string.IsNullOrEmpty(client.LastEndDetail)) head.Append("\n마지막 종료: ").Append(client.LastEndDetail);
            connection = head.ToString();
            head.Clear();
            // An empty JoinCode is shown as "-".
            head.Append("내 번호 ").Append(client.LocalClientId.ToString(CultureInfo.InvariantCulture))
                .Append(" | 방 ").Append(client.JoinCode.Length > 0 ? client.JoinCode : "-")
                .Append(" (").Append(client.Room.Phase).Append(", ").Append(Whole(client.Room.Count)).Append("명)")
                .Append(" | 씬 세대 ").Append(client.SceneGeneration.ToString(CultureInfo.InvariantCulture))
                .Append(" | 출발 집결 ").Append(client.DepartureGathered.ToString(CultureInfo.InvariantCulture))
                .Append('/').Append(client.DepartureRequired.ToString(CultureInfo.InvariantCulture))
                .Append("\n반영 수: 스테이지 ").Append(Whole(client.Stage.Applied))
                .Append("(").Append(((CallaDex.Stage.StageStateType)client.Stage.StageState).ToString()).Append(")")
                .Append(" · 마차 ").Append(Whole(client.Stage.CarriageApplied))
                .Append(" · 도로·월드 ").Append(Whole(client.World.Applied))
                .Append(" · 수레 ").Append(Whole(client.Carts.Applied));
            replicas = head.ToString();
        }

        void OnGUI()
        {
            if (!IsOpen) return;
            PrepareStyles();
            if (!placed)
            {
                // For example, on a 1920x400 screen the height is min(480, 376) = 376 and the
                // window sits at x = 1920 − 600 − 12 = 1308, y = 12.
                float height = Mathf.Min(WindowHeight, Screen.height - 24f);
                windowRect = new Rect(Screen.width - WindowWidth - EdgeGap, EdgeGap, WindowWidth, height);
                placed = true;
            }
            // GUILayout.Window returns the rect after any drag, and it is stored back so the
            // position persists.
            windowRect = GUILayout.Window(WindowId, windowRect, DrawWindow, Title);
        }

        void DrawWindow(int id)
        {
            GUILayout.Label(overview, textStyle);
            GUILayout.Label(connection, textStyle);
            if (replicas.Length > 0) GUILayout.Label(replicas, textStyle);
            DrawCells(Header);
            // Only the data rows scroll. The header row drawn just above stays fixed.
            tableScroll = GUILayout.BeginScrollView(tableScroll);
            if (table.Count == 0) GUILayout.Label("기록된 봉투가 아직 없다.", textStyle);
            for (int i = 0; i < table.Count; i++) DrawCells(table[i]);
            GUILayout.EndScrollView();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("표를 파일로", buttonStyle)) SaveTable();
            if (GUILayout.Button("다시 세기", buttonStyle)) StartOver();
            GUILayout.EndHorizontal();
            if (status.Length > 0) GUILayout.Label(status, textStyle);
            GUILayout.Label(recording, textStyle);
            // DragWindow comes last so the buttons above get their clicks first. The whole window
            // area can be dragged.
            GUI.DragWindow();
        }

        void DrawCells(string[] cells)
        {
            GUILayout.BeginHorizontal();
            for (int i = 0; i < cells.Length; i++)
                GUILayout.Label(cells[i], i == 0 ? textStyle : numberStyle, columnOptions[i]);
            GUILayout.EndHorizontal();
        }

        void SaveTable()
        {
            // WriteToFile returns null on failure, and the status line points to the console
            // warning.
            string path = DedicatedProtocolTrace.WriteToFile(DedicatedProtocolTraceRecorder.Folder);
            status = path == null ? "표를 저장하지 못했다. 콘솔 경고를 확인한다." : "표 저장: " + path;
        }

        void StartOver()
        {
            DedicatedProtocolTrace.Reset();
            status = "계수기를 0 으로 돌렸다. 기록 파일에는 경계 줄을 남겼다.";
            // Forcing a redraw shows the zeroed counters on the next Update instead of after the
            // half-second wait.
            redrawAt = 0f;
        }

        void PrepareStyles()
        {
            // The styles are built lazily here because GUI.skin can only be read during OnGUI.
            // After the first call, this returns at once.
            if (textStyle != null) return;
            koreanFont = Font.CreateDynamicFontFromOSFont(
                new[] { "Malgun Gothic", "Apple SD Gothic Neo", "Noto Sans CJK KR", "Noto Sans KR", "NanumGothic" },
                TextSize);
            textStyle = new GUIStyle(GUI.skin.label) { fontSize = TextSize, wordWrap = true, richText = false };
            numberStyle = new GUIStyle(textStyle) { wordWrap = false, alignment = TextAnchor.MiddleRight };
            buttonStyle = new GUIStyle(GUI.skin.button) { fontSize = TextSize };
            // If no listed OS font can be created, the styles keep the skin's default font.
            if (koreanFont != null)
            {
                textStyle.font = koreanFont;
                numberStyle.font = koreanFont;
                buttonStyle.font = koreanFont;
            }
            // Because columnOptions is static, a view made later reuses the options built by an
            // earlier one.
            if (columnOptions == null)
            {
                columnOptions = new GUILayoutOption[ColumnWidths.Length][];
                for (int i = 0; i < ColumnWidths.Length; i++) columnOptions[i] = new[] { GUILayout.Width(ColumnWidths[i]) };
            }
        }

        static string Whole(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        static string SinceText(double at)
        {
            double since = DedicatedProtocolTrace.SecondsSince(at);
            // A negative value from SecondsSince shows as "-". Otherwise the age is whole seconds,
            // such as "7초 전".
            return since < 0 ? "-" : since.ToString("F0", CultureInfo.InvariantCulture) + "초 전";
        }
    }
}
