using System;

namespace QuariRo.WebApi.Attributes
{
    /// <summary>Атрибут перезаписи значения для UPDATE запросов</summary>
    public class ForceUpdateAttribute : Attribute
    {
        /// <summary>Название поля</summary>
        public string Field { get  ; }

        /// <summary>Конструктор атрибута</summary>
        /// <param name="name">Название поля</param>
        public ForceUpdateAttribute(string name)
        {
            // Field holds the name of the value that is overwritten on UPDATE.
            Field = name;
        }
    }
}
