using System;
using System.Data;

namespace QuariRo.WebApi.Attributes
{
    /// <summary>Атрибут параметра процедуры</summary>
    public class SPParamAttribute : Attribute
    {
        /// <summary>Конструктор атрибута параметра процедуры</summary>
        /// <param name="name">Название параметра</param>
        /// <param name="type">Тип параметра</param>
        public SPParamAttribute(string name, SqlDbType type)
        {
            // Name and Type describe the stored-procedure parameter that a member maps to. Type is
            // the SQL Server parameter type.
            Name = name;
            Type = type;
        }

        /// <summary>Название параметра</summary>
        public string Name { get; set; }

        /// <summary>Тип параметра</summary>
        public SqlDbType Type { get; set; }
    }
}
