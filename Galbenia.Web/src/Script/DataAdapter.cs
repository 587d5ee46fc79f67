/*
 * Base for adapters that receive record data as a hash and carry out insert, update, delete or a
 * named command on it. `Init` must run first to supply the object converter and script context.
 * `ConvertToType` fails without the converter. The generic form turns the hash into a typed `T`
 * object instead of keeping the raw hash.
 */
namespace Galbenia.Web.Script {
    using System.Collections.Generic;

    public abstract class DataAdapter {
        private IObjectConverter objectConverter;
        private ScriptContext context;
        protected IHashObject hashData;

        internal void Init(IObjectConverter objectConverter, ScriptContext context) {
            this.objectConverter = objectConverter;
            this.context = context;
        }

        /// <summary>
        /// Builds a `T` from the dictionary through the converter set by `Init`.
        /// </summary>
        protected T ConvertToType<T>(IDictionary<string, object> data) {
            return (T)this.objectConverter.ConvertObjectToType(data, typeof(T));
        }

        public ScriptContext Context {
            get { return this.context; }
        }

        /// <summary>
        /// Keeps the raw hash in `hashData`; the generic subclass overrides this and stores only
        /// the converted object.
        /// </summary>
        public virtual void SetData(IHashObject data) {
            this.hashData = data;
        }

        public abstract void Insert();
        public abstract void Update();
        public abstract void Delete();

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void ExecuteCommand(string command) { }
    }

    public abstract class DataAdapter<T> : DataAdapter where T : new() {
        protected T data;

        /// <summary>
        /// Does not call the base method, so `hashData` is not assigned by this call.
        /// </summary>
        public override void SetData(IHashObject data) {
            this.data = this.ConvertToType< T >(data);
        }
    }
}
