/*
 * Maps result column names to ordinals using the default case-sensitive comparison. A missing name
 * becomes an ArgumentException that names the column.
 */
using System;
using System.Collections.Generic;

namespace QuariRo.CML.WindowsService.Helpers
{
    public class ColumnsDictionary : Dictionary<string, int>
    {
        public virtual int GetFieldIndex(string name)
        {
            try
            {
                return this[name];
            }
            catch (KeyNotFoundException)
            {
                throw new ArgumentException("No column named '" + name + "'");
            }
        }
    }
}
