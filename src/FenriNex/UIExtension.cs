/*
 * Extension methods that open forms by their row in the UIForm data table. The row gives the asset
 * name, the group, whether covered forms pause and whether copies may coexist. The dialog helpers
 * pass their parameters on as userData to fixed form ids.
 */
using UnityGameFramework.Runtime;

namespace FenriNex
{
    /// <summary>
    /// 界面组件扩展。
    /// </summary>
    public static class UIExtension
    {
        /// <summary>
        /// 打开界面。
        /// </summary>
        /// <returns>界面的序列编号；未打开时为空。</returns>
        public static int? OpenUIForm(this UIComponent uiComponent, UIFormId uiFormId, object userData = null)
        {
            // The enum value is used directly as the data table row id.
            return uiComponent.OpenUIForm((int)uiFormId, userData);
        }

        /// <summary>
        /// 按界面配置表的编号打开界面。
        /// </summary>
        /// <returns>界面的序列编号；未打开时为空。</returns>
        public static int? OpenUIForm(this UIComponent uiComponent, int uiFormId, object userData = null)
        {
            DRUIForm drUIForm = GameEntry.DataTable.GetDataTable<DRUIForm>().GetDataRow(uiFormId);
            string assetName = AssetUtility.GetUIFormAsset(drUIForm.AssetName);
            // A single-instance form whose asset is already open is not opened again, and the
            // caller gets null instead of a serial id.
            if (!drUIForm.AllowMultiInstance && uiComponent.HasUIForm(assetName))
            {
                return null;
            }

            return uiComponent.OpenUIForm(assetName, drUIForm.UIGroupName, Constant.AssetPriority.UIFormAsset, drUIForm.PauseCoveredUIForm, userData);
        }

        /// <summary>
        /// 打开对话框。
        /// </summary>
        public static void OpenDialog(this UIComponent uiComponent, DialogParams dialogParams)
        {
            uiComponent.OpenUIForm(UIFormId.DialogForm, dialogParams);
        }

        /// <summary>
        /// 打开对话框（样式二）。
        /// </summary>
        public static void OpenDialog2(this UIComponent uiComponent, DialogParams dialogParams)
        {
            uiComponent.OpenUIForm(UIFormId.Dialog2Form, dialogParams);
        }
    }
}
