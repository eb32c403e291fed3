namespace QuariRo.Common.EventSources
{
    using System.Linq;
    using attributes = QuariRo.Common.EventSources.Attributes;

    /// <summary>
    /// Базовый класс конфигурации протокола для источника событий
    /// </summary>
    public abstract class BaseProtocolConfiguration
    {
        /// <summary>
        /// Get protocol prefix for serialize/deserialize
        /// </summary>
        protected abstract string Preffix { get; }
        /// <summary>
        /// Gets the name of the protocol.
        /// </summary>
        /// <value>The name of the protocol.</value>
        public string ProtocolName { get;  }

        /// <summary>
        /// Gets the name of the localize. key for RESEX
        /// </summary>
        /// <value>The name of the localize.</value>
        public string ProtocolLocalizeTag { get;  }
        #region .ctor
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        protected BaseProtocolConfiguration()
        {
            // GetType returns the concrete subclass, so the attribute has to be on the derived
            // class itself; inherit=false ignores base classes.
            var type = this.GetType();
            attributes.ProtocolNameAttribute attrr;
            if ((attrr = type.GetCustomAttributes(typeof(attributes.ProtocolNameAttribute), false)?.
                                          FirstOrDefault() as attributes.ProtocolNameAttribute) != null)
            {
                this.ProtocolName = attrr.Name;
                this.ProtocolLocalizeTag = attrr.Localize;
            }
            else
            {
                // Any subclass without ProtocolNameAttribute fails at construction, both with and
                // without a parameter string.
                throw new System.ArgumentNullException("ProtocolName", string.Format("В классе {0} не объявлен аттрибут {1}", type.Name, "ProtocolNameAttribute"));
            }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="parameters">Строка параметров протокола</param>
        protected BaseProtocolConfiguration(string parameters) : this()
        {
            // Runs after this() has read the attribute, so ProtocolName is set before properties
            // are filled.
            this.DeserializeProperties(parameters);
        }

        /// <summary>
        /// Десиреализует строку параметров в настройки
        /// </summary>
        /// <param name="paramseters">Строка параметров</param>
        private void DeserializeProperties(string paramseters)
        {
            // Keys are upper-cased but not trimmed, and a piece without '=' throws
            // IndexOutOfRangeException here; a value may itself contain '='.
            var param = paramseters.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Select(a => a.Split(new[] { '=' }, 2)).Select(a => new System.Collections.Generic.KeyValuePair<string, string>(a[0].ToUpper(), a[1])).ToList();
            foreach (var par in this.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).ToList())
            {
                string tempVal;
                var alias = par.GetCustomAttributes(typeof(attributes.AliasAttribute), false).FirstOrDefault() as attributes.AliasAttribute;
                // Matching is by prefix plus the first alias that ToString writes, or the property
                // name without one, e.g. Preffix "BR" and property Speed give key "BRSPEED"; the
                // first duplicate wins, unlike CreateFromDB.
                if ((tempVal= param.FirstOrDefault(a => a.Key == (this.Preffix+(alias?.Alias.FirstOrDefault() ?? par.Name)).ToUpper()).Value) != null)
                {
                    // Convert.ChangeType uses the current culture and fails on enums or nullable
                    // types; a read-only public property throws when set.
                    par.SetValue(this, System.Convert.ChangeType(tempVal, par.PropertyType),null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var res=string.Empty;
            foreach (var par in this.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).ToList())
            {
                attributes.AliasAttribute alias;
                // Only properties with AliasAttribute are written, under their first alias, which is
                // the name DeserializeProperties looks up.
                if ((alias= par.GetCustomAttributes(typeof(attributes.AliasAttribute), false).FirstOrDefault() as attributes.AliasAttribute)!=null)
                {
                    // Every entry starts with ';', so the result has a leading separator, which
                    // the readers drop through RemoveEmptyEntries.
                    res += string.Format(";{0}{1}={2}",this.Preffix, alias.Alias.First(), par.GetValue(this,null));
                }
            }
            return res;
        }
    }
}
