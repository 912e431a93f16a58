namespace CallaDex.Interaction
{
    /// <summary>
    /// 정밀 조준 광선으로만 잡히는 대상의 표지. 조준 보조 캡슐과 발치 근접 보완에서는
    /// DirectAimRequired로 거절된다.
    /// </summary>
    public interface IDirectAimOnly
    {
    }
}
