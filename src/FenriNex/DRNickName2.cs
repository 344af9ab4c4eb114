namespace FenriNex
{
    /// <summary>
    /// 昵称第2段配置表，格式同第1段。
    /// </summary>
    public class DRNickName2 : DRNickName1
    {
    }
}
