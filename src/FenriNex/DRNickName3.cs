namespace FenriNex
{
    /// <summary>
    /// 昵称第3段配置表，格式同第1段。
    /// </summary>
    public class DRNickName3 : DRNickName1
    {
    }
}
