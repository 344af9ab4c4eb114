// Stand-in for UnityGameFramework.Runtime's UI component (groups, forms, form logic), headless.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;

namespace UnityGameFramework.Runtime
{
    public interface IUIGroup
    {
    }

    public sealed class UIComponent : GameFrameworkComponent
    {
        private sealed class UIGroup : IUIGroup
        {
            public string Name { get; set; }
            public Transform Root;
            public readonly List<UIForm> Forms = new List<UIForm>(); // index 0 is the top
        }

        [SerializeField] private string[] m_UIGroups = new string[0];
        private readonly List<UIGroup> m_Groups = new List<UIGroup>();
        private int m_Serial;

        protected override void Awake()
        {
            base.Awake();
            GameObject root = new GameObject("UI Form Instances");
            root.AddComponent<Canvas>();
            root.transform.position = new Vector3(320f, 568f, 0f);
            foreach (string name in m_UIGroups)
            {
                GameObject g = new GameObject(name);
                g.AddComponent<Canvas>();
                g.transform.SetParent(root.transform, false);
                m_Groups.Add(new UIGroup { Name = name, Root = g.transform });
            }
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData)
        {
            UIGroup group = m_Groups.Find(g => g.Name == uiGroupName) ?? throw new GameFramework.GameFrameworkException("UI group '" + uiGroupName + "' is not exist.");
            int serialId = ++m_Serial;
            // The asset is loaded and the form opened before this method returns, so OnInit and
            // OnOpen have run by the time the serial id comes back. UGF loads the asset
            // asynchronously and opens the form later. Priority is ignored here, and a failed load
            // only logs an error instead of firing an open-failure event.
            GameObject template = Host.LoadAsset(uiFormAssetName, typeof(GameObject)) as GameObject;
            if (template == null) { Log.Error("Can not load UI form '{0}'.", uiFormAssetName); return serialId; }
            GameObject instance = Object.Instantiate(template, group.Root);
            UIFormLogic logic = instance.GetComponent<UIFormLogic>();
            if (logic == null)
            {
                Log.Error("UI form '{0}' has no UIFormLogic.", uiFormAssetName);
                Object.Destroy(instance);
                return serialId;
            }
            UIForm form = instance.GetOrAddComponent<UIForm>();
            form.UIFormAssetName = uiFormAssetName;
            form.UIGroup = group;
            form.PauseCoveredUIForm = pauseCoveredUIForm;
            form.Logic = logic;
            logic.UIForm = form;
            logic.OnInit(userData);
            group.Forms.Insert(0, form);
            instance.transform.SetAsLastSibling();
            Log.Info("[UI] open " + uiFormAssetName);
            logic.OnOpen(userData);
            Refresh(group);
            return serialId;
        }

        public bool HasUIForm(string uiFormAssetName) => GetUIForm(uiFormAssetName) != null;
        public UIForm GetUIForm(string uiFormAssetName) => All().FirstOrDefault(f => f.UIFormAssetName == uiFormAssetName);

        public void CloseUIForm(UIForm uiForm, object userData = null)
        {
            UIGroup group = uiForm == null ? null : m_Groups.Find(g => g.Forms.Contains(uiForm));
            if (group == null) { Log.Warning("UI form is not open."); return; }
            group.Forms.Remove(uiForm);
            Log.Info("[UI] close " + uiForm.UIFormAssetName);
            uiForm.Logic.OnClose(false, userData);
            Refresh(group);
            // The instance is destroyed here, whereas UGF returns closed forms to an instance pool
            // for reuse.
            Object.Destroy(uiForm.gameObject);
        }

        public void CloseAllLoadedUIForms()
        {
            foreach (UIGroup g in m_Groups)
                while (g.Forms.Count > 0) CloseUIForm(g.Forms[0]);
        }

        private IEnumerable<UIForm> All() => m_Groups.SelectMany(g => g.Forms);

        // Top to bottom: below a form that pauses covered forms everything is covered and paused;
        // otherwise a form is resumed, and revealed if it is the top one (else covered).
        private static void Refresh(UIGroup group)
        {
            bool pause = false, cover = false;
            UIForm[] forms = group.Forms.ToArray();
            for (int i = 0; i < forms.Length; i++)
            {
                UIForm f = forms[i];
                if (pause)
                {
                    if (!f.Covered) { f.Covered = true; f.Logic.OnCover(); }
                    if (!f.Paused) { f.Paused = true; f.Logic.OnPause(); }
                    continue;
                }
                if (f.Paused) { f.Paused = false; f.Logic.OnResume(); }
                if (f.PauseCoveredUIForm) pause = true;
                if (cover) { if (!f.Covered) { f.Covered = true; f.Logic.OnCover(); } }
                else
                {
                    if (f.Covered) { f.Covered = false; f.Logic.OnReveal(); }
                    cover = true;
                }
            }
        }

        private void Update()
        {
            foreach (UIForm f in All().ToArray())
                if (!f.Paused && f.UIGroup != null && ((UIGroup)f.UIGroup).Forms.Contains(f))
                    f.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    public sealed class UIForm : MonoBehaviour
    {
        public string UIFormAssetName { get; internal set; }
        public UIFormLogic Logic { get; internal set; }
        public IUIGroup UIGroup { get; internal set; }
        public bool PauseCoveredUIForm { get; internal set; }
        internal bool Paused, Covered;
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        private Transform m_CachedTransform;

        public UIForm UIForm { get; internal set; }
        public string Name { get => gameObject.name; set => gameObject.name = value; }
        public bool Available { get; private set; }

        public bool Visible
        {
            get => Available && gameObject.activeSelf;
            set
            {
                if (!Available) { Log.Warning("UI form '{0}' is not available.", Name); return; }
                if (gameObject.activeSelf != value) gameObject.SetActive(value);
            }
        }

        protected internal virtual void OnInit(object userData) => m_CachedTransform = transform;

        protected internal virtual void OnOpen(object userData)
        {
            Available = true;
            Visible = true;
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
            Visible = false;
            Available = false;
        }

        protected internal virtual void OnPause() => Visible = false;
        protected internal virtual void OnResume() => Visible = true;
        // Hooks for the forms; the component keeps the covered state itself.
        protected internal virtual void OnCover() { }
        protected internal virtual void OnReveal() { }
        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds) { }
    }
}
