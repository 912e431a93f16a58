/*
 * Tags a transform with a marker kind, a free-form label and a layout cell, and draws it in the
 * editor in a color chosen by kind. Configure sets all three values together.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 에디터 미리보기/개발용 좌표 기준점.
    /// StageLayoutData의 각 좌표(셀 좌표 + 높이)에 대응한다.
    /// 월드 좌표는 (x + 0.5, 높이, y + 0.5)이다.
    /// </summary>
    public class StageSpawnMarker : MonoBehaviour
    {
        public enum MarkerKind
        {
            KingCarriage,
            Cart,
            Player,
            Tool,
            Start,
            Destination
        }

        [Tooltip("이 표식이 무엇을 위한 자리인지.")]
        [SerializeField] private MarkerKind kind;

        [Tooltip("도구/수레 종류, 플레이어 슬롯 번호 같은 부가 정보.")]
        [SerializeField] private string label;

        [Tooltip("레이아웃 데이터상의 셀 좌표. 월드 좌표는 (x + 0.5, 높이, y + 0.5)로 대응한다.")]
        [SerializeField] private Vector2Int cell;

        public MarkerKind Kind => kind;
        public string Label => label;
        public Vector2Int Cell => cell;

        public void Configure(MarkerKind markerKind, string markerLabel, Vector2Int gridCell)
        {
            kind = markerKind;
            label = markerLabel;
            cell = gridCell;
        }

        private void OnDrawGizmos()
        {
            Color color = KindColor(kind);
            Gizmos.color = color;
            // On unit cells centered at +0.5, a 0.9-wide square leaves a 0.05 margin on each side.
            Gizmos.DrawWireCube(transform.position, new Vector3(0.9f, 0.02f, 0.9f));
            // Reuses the kind's color at 0.35 alpha, so the sphere stays translucent over the
            // outline.
            Gizmos.color = new Color(color.r, color.g, color.b, 0.35f);
            Gizmos.DrawSphere(transform.position, 0.2f);
        }

        private static Color KindColor(MarkerKind kind)
        {
            switch (kind)
            {
                case MarkerKind.KingCarriage: return new Color(1f, 0.95f, 0.4f);
                case MarkerKind.Cart: return new Color(1f, 0.45f, 0.9f);
                case MarkerKind.Player: return new Color(0.25f, 0.8f, 1f);
                case MarkerKind.Tool: return new Color(0.4f, 1f, 0.5f);
                case MarkerKind.Start: return new Color(1f, 0.75f, 0.2f);
                case MarkerKind.Destination: return new Color(1f, 0.2f, 0.2f);
                // Reached only for integer values cast outside the declared kinds.
                default: return Color.white;
            }
        }
    }
}
