using UnityEngine;

namespace CallaDex.Interaction
{
    public interface IInteractionPromptMetadata
    {
        /// <summary>
        /// The transform where the prompt is anchored, which may differ from the object's own
        /// transform.
        /// </summary>
        Transform PromptAnchor { get; }
    }

    /// <summary>
    /// 동작 본체와 눈에 보이는 목표 표시가 다를 때 쓰는 계약이다.
    /// </summary>
    public interface IInteractionBodyProvider
    {
        Transform InteractionBody { get; }
    }

    /// <summary>
    /// 보조 목표 표시가 주 대상 아래에 묶이도록 하는 계약이다.
    /// </summary>
    public interface IHighlightRootProvider
    {
        Transform HighlightRoot { get; }
    }
}
