/*
 * Builds a key-binding table for the "Player" input action map. The table has a heading row, then
 * one row per rebindable action, with Move split into four direction rows. Each row has two slots,
 * and each slot has a capture button and a clear button; a restore-defaults button sits at the
 * end. Build must run first, because it stores the UI builder, owning menu and input manager that
 * every button callback uses later. Each slot registers a closure that rewrites its button label
 * from the live binding, and Refresh replays all of them.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// 설정 화면 안에 붙는 키 설정 표. 바꾼 키는 설정 화면에서 적용해야 저장된다.
    /// </summary>
    public sealed class KeyBindingSettingsPanel : MonoBehaviour
    {
        /// <summary>
        /// Label-updating closures, one per slot per row, added by AddRow in build order and
        /// replayed by Refresh.
        /// </summary>
        private readonly List<System.Action> refresh = new List<System.Action>();
        private InputManager input;
        private SettingsMenu menu;
        private SettingsUi ui;

        internal void Build(SettingsUi builder, SettingsMenu owner, InputManager manager)
        {
            ui = builder;
            menu = owner;
            input = manager;
            RectTransform headings = ui.Row(transform, "Key headings", 72f);
            LabelCell(headings, "동작");
            // Each slot heading is followed by an empty 64-wide spacer, so the headings line up
            // with the capture and clear columns of every row.
            foreach (string slot in new[] { "기본 키", "보조 키" })
            {
                TMP_Text heading = ui.Text(headings, slot, 22);
                heading.alignment = TextAlignmentOptions.Midline;
                SettingsUi.Size(heading, 42f, 0f, 1f);
                ui.CellBorder(heading.rectTransform);
                RectTransform spacer = ui.Rect("Clear heading", headings);
                SettingsUi.Size(spacer, 42f, 64f);
                ui.CellBorder(spacer);
            }
            // If the manager, its runtime actions or the "Player" map is missing, only a notice is
            // shown. No rows or restore button are built, so refresh stays empty.
            InputActionMap player = input != null ? input.RuntimeActions?.FindActionMap("Player") : null;
            if (player == null)
            {
                SettingsUi.Size(
                    ui.Text(transform, "입력 설정을 불러올 수 없습니다.", 22),
                    42f);
                return;
            }
            foreach (InputAction action in player.actions)
            {
                if (action.name == "Move")
                {
                    // MoveParts and MoveLabels are read at the same index, giving up, left, down
                    // and right rows for the one Move action.
                    for (int index = 0; index < MoveParts.Length; index++)
                    {
                        AddRow(action, MoveLabels[index], MoveParts[index]);
                    }
                }
                else if (KeyBindingSettings.FindSlot(action, 0) >= 0)
                {
                    AddRow(action, Label(action.name));
                }
            }
            ui.Button(transform, "키 기본값 복원", () =>
            {
                input.RestoreDefaultBindings();
                menu.SetMessage("키 기본값을 불러왔습니다. 적용하면 저장됩니다.");
            });
            // Runs once after every row has registered its closure, so the first labels show the
            // current bindings.
            Refresh();
        }

        internal void Refresh() { foreach (System.Action action in refresh) { action(); } }

        private void LabelCell(Transform row, string label)
        {
            TMP_Text cell = ui.Text(row, label, 22);
            cell.margin = new Vector4(8f, 0f, 8f, 0f);
            SettingsUi.Size(cell, 42f, 180f);
            ui.CellBorder(cell.rectTransform);
        }

        private void AddRow(InputAction action, string label, string part = null)
        {
            RectTransform row = ui.Row(transform, label, 72f);
            LabelCell(row, label);
            for (int slot = 0; slot < 2; slot++)
            {
                // Copied out of the loop variable so that each closure keeps its own slot index
                // rather than the loop's final value.
                int selectedSlot = slot;
                Button capture = ui.Button(row, "", () =>
                {
                    string path = "Player/" + action.name;
                    // BeginRebind returns whether capture started; otherwise message explains why
                    // not. A null result in the callback means success. The predicate lets the
                    // menu tell a cancel click apart from a key to bind.
                    if (input.BeginRebind(path, selectedSlot, result =>
                    {
                        menu.SetMessage(result ?? "키를 변경했습니다. 적용하면 저장됩니다.");
                    }, out string message, part,
                        candidate => menu.IsCancelClick(candidate)))
                    {
                        menu.SetMessage(label + " 입력 대기 중… (Esc 취소, 10초 제한)");
                    }
                    else
                    {
                        menu.SetMessage(message);
                    }
                    menu.Refresh();
                });
                TMP_Text text = capture.GetComponentInChildren<TMP_Text>();
                refresh.Add(() => text.text = InputBindingText.ForSlot(action, selectedSlot, part));
                Button clear = ui.Button(row, "해제", () =>
                {
                    // Clearing rebinds the slot to an empty path; only a failure produces a
                    // message.
                    if (!input.TryRebind("Player/" + action.name, selectedSlot, string.Empty, out string message, part))
                    {
                        menu.SetMessage(message);
                    }
                }, 64f);
                ui.CellBorder(capture.transform as RectTransform);
                ui.CellBorder(clear.transform as RectTransform);
                clear.GetComponentInChildren<TMP_Text>().fontSize = 18f;
                // Slots that FindSlot cannot locate stay visible but get both buttons disabled.
                bool available = KeyBindingSettings.FindSlot(
                    action, selectedSlot, part) >= 0;
                capture.interactable = clear.interactable = available;
            }
        }

        /// <summary>
        /// Unknown action names fall through and are shown as they are.
        /// </summary>
        private static string Label(string name)
        {
            switch (name)
            {
                case "Interact": return "상호작용";
                case "Drop": return "내려놓기";
                case "Sprint": return "달리기";
                case "Jump": return "점프";
                case "Attack": return "공격·도구 사용";
                case "ViewToggle": return "시점 전환";
                case "WeaponToggle": return "무기 전환";
                case "Signal": return "팀 신호";
                case "Emote": return "감정 표현";
                case "FoxMove": return "여우점프";
                case "Microphone": return "마이크 켜기/끄기";
                case "Previous": return "이전 선택";
                case "Next": return "다음 선택";
                default: return name;
            }
        }

        /// <summary>
        /// Both arrays must keep the same length and order, because AddRow pairs them by index up
        /// to MoveParts.Length.
        /// </summary>
        private static readonly string[] MoveParts = { "up", "left", "down", "right" };
        private static readonly string[] MoveLabels = { "앞으로 이동", "왼쪽으로 이동", "뒤로 이동", "오른쪽으로 이동" };
    }
}
