/// <summary>
/// インタースティシャル広告のID。ShowInst also takes a plain int (1, 2) from other callers.
/// </summary>
public class AdId
{
    public const int ADMOB_NEND_INTERSTITIAL_480x320 = 3;
}
