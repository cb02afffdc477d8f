using System.Collections.Generic;

/// <summary>
/// Judge 판정 결과를 내리기 위한 상태를 관리합니다.
/// </summary>
public interface IJudge
{
    /// <summary>
    /// 판정 영역에 해당하는 Jewel 집합 { Bang }.
    /// <para>Returned value indicates that any bangs has been found.</para>
    /// </summary>
    bool Query(out HashSet<Jewel> bangs);

    /// <summary>
    /// 판정을 했으므로 기록합니다.
    /// </summary>
    void Record();

    /// <summary>
    /// 새로 생긴 Jewel 들 갱신 영역 내 Jewel AddRange
    /// </summary>
    void AttachNewItems(List<Jewel> freeJewels);

    /// <summary>
    /// Bang Set
    /// </summary>
    System.Collections.Generic.ICollection<Jewel> bangs { get; }

    /// <summary>
    /// List of bang
    /// </summary>
    LinkedList<Sequence> setOfSequences { get; }

    /// <summary>
    /// 갱신 대상 Jewels 기억
    /// </summary>
    void Store();

    /// <summary>
    /// 저장된 갱신 대상 Jewels 복원
    /// </summary>
    void Restore();
}
