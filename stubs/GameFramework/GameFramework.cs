// Stand-in for Game Framework's core (utility, reference pool, events, FSM, procedures, resource callbacks), headless.
using System;
using System.Collections.Generic;
using GameFramework.Fsm;

namespace GameFramework
{
    public static class Utility
    {
        public static class Text
        {
            public static string Format(string format, params object[] args)
            {
                if (format == null) throw new GameFrameworkException("Format is invalid.");
                return args == null || args.Length == 0 ? format : string.Format(format, args);
            }
        }
    }

    public class GameFrameworkException : Exception
    {
        public GameFrameworkException() { }
        public GameFrameworkException(string message) : base(message) { }
        public GameFrameworkException(string message, Exception innerException) : base(message, innerException) { }
    }

    public interface IReference
    {
    }

    public static class ReferencePool
    {
        public static T Acquire<T>() where T : class, IReference, new()
        {
            // This always builds a new instance. Game Framework's pool hands back a released
            // instance of T when one is waiting, and this stub has no Release at all.
            return new T();
        }
    }

    public abstract class BaseEventArgs : EventArgs, IReference
    {
        public abstract int Id { get; }
        public abstract void Clear();
    }
}

namespace GameFramework.Event
{
    public abstract class GameEventArgs : BaseEventArgs { }
}

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        TData GetData<TData>(string name);
        void SetData<TData>(string name, TData data);
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm) { }
        protected internal virtual void OnEnter(IFsm<T> fsm) { }
        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) { }
        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown) { }
        protected internal virtual void OnDestroy(IFsm<T> fsm) { }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T> => ChangeState(fsm, typeof(TState));

        protected void ChangeState(IFsm<T> fsm, Type stateType)
        {
            if (!(fsm is Fsm<T> f)) throw new GameFrameworkException("FSM is invalid.");
            f.ChangeState(stateType);
        }
    }

    // The one concrete FSM; the states are keyed by their exact type.
    internal sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();
        private readonly Dictionary<string, object> m_Data = new Dictionary<string, object>();

        public Fsm(string name, T owner, IEnumerable<FsmState<T>> states)
        {
            Name = name;
            Owner = owner;
            foreach (FsmState<T> s in states)
            {
                if (m_States.ContainsKey(s.GetType())) throw new GameFrameworkException("FSM state '" + s.GetType().FullName + "' is already added.");
                m_States.Add(s.GetType(), s);
            }
            foreach (FsmState<T> s in m_States.Values) s.OnInit(this);
        }

        public T Owner { get; }
        public string Name { get; }
        public FsmState<T> CurrentState { get; private set; }

        public FsmState<T> GetState(Type type) => m_States.TryGetValue(type, out FsmState<T> s) ? s : null;

        public void Start(Type stateType)
        {
            // Start can be called on an FSM that is already running, and it simply enters the
            // given state. Game Framework throws when the FSM is already running.
            CurrentState = GetState(stateType) ?? throw new GameFrameworkException("FSM state '" + stateType.FullName + "' does not exist.");
            CurrentState.OnEnter(this);
        }

        public void ChangeState(Type stateType)
        {
            FsmState<T> next = GetState(stateType) ?? throw new GameFrameworkException("FSM state '" + stateType?.FullName + "' does not exist.");
            CurrentState?.OnLeave(this, false);
            CurrentState = next;
            next.OnEnter(this);
        }

        public void Update(float elapse, float realElapse) => CurrentState?.OnUpdate(this, elapse, realElapse);

        public void Shutdown()
        {
            CurrentState?.OnLeave(this, true);
            foreach (FsmState<T> s in m_States.Values) s.OnDestroy(this);
            CurrentState = null;
            m_Data.Clear();
        }

        public TData GetData<TData>(string name) => m_Data.TryGetValue(name, out object v) && v is TData d ? d : default;
        public void SetData<TData>(string name, TData data) => m_Data[name] = data;
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager> { }
}

namespace GameFramework.Resource
{
    public enum LoadResourceStatus { NotExist }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);
    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback = null)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback ?? throw new GameFrameworkException("Load asset success callback is invalid.");
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }
        public LoadAssetFailureCallback LoadAssetFailureCallback { get; }
    }
}
