using System;
using System.Collections.Generic;
using QuariRo.Common.AndromedaConfig;
using System.IO;

namespace QuariRo.LLR8000.Common
{
    public class CodeTable
    {
        //INI tradução tabela
        private const string TABLE_NAME = "Conversion table";

        //Nome do ficheiro INI para a tabela de conversão de códigos
        private const string CODE_TABLE_FILE_NAME = "LLR8000Codes.ini";

        private IniFile iniFile;

        private static CodeTable instance = null;

        private Dictionary<string, string> Codes = new Dictionary<string, string>();

        private CodeTable()
        {
            
            //Ficheiro INI no caminho onde o .exe deste addin está
            
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CODE_TABLE_FILE_NAME);

            // Defaults are written only when the file is missing, so edits made to an existing
            // file are kept across runs.
            if (!File.Exists(filePath))
            {
                //Criamos o ficheiro para poder ler os códigos
                iniFile = new IniFile(filePath);
               
                iniFile.IniWriteValue(TABLE_NAME, "055", "R305");
                iniFile.IniWriteValue(TABLE_NAME, "057", "E602");
                iniFile.IniWriteValue(TABLE_NAME, "058", "E400");
                iniFile.IniWriteValue(TABLE_NAME, "066", "R400");
                iniFile.IniWriteValue(TABLE_NAME, "051", "E301");
                iniFile.IniWriteValue(TABLE_NAME, "059", "R301");
                iniFile.IniWriteValue(TABLE_NAME, "052", "E302");
                iniFile.IniWriteValue(TABLE_NAME, "060", "R302");
                iniFile.IniWriteValue(TABLE_NAME, "001", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "002", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "003", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "004", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "005", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "006", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "007", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "008", "E130");
                iniFile.IniWriteValue(TABLE_NAME, "017", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "018", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "019", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "020", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "021", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "022", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "023", "R130");
                iniFile.IniWriteValue(TABLE_NAME, "024", "R130");
            }
            else
            {
                iniFile = new IniFile(filePath);
            }

            //Agora independentemente de ter criado ou não, vamos ler os valores que estão no ficheiro INI
            Codes.Add("055", iniFile.IniReadValue(TABLE_NAME, "055", "R305"));
            Codes.Add("057", iniFile.IniReadValue(TABLE_NAME, "057", "E602"));
            Codes.Add("058", iniFile.IniReadValue(TABLE_NAME, "058", "E400"));
            Codes.Add("066", iniFile.IniReadValue(TABLE_NAME, "066", "R400"));
            Codes.Add("051", iniFile.IniReadValue(TABLE_NAME, "051", "E301"));
            Codes.Add("059", iniFile.IniReadValue(TABLE_NAME, "059", "R301"));
            Codes.Add("052", iniFile.IniReadValue(TABLE_NAME, "052", "E302"));
            Codes.Add("060", iniFile.IniReadValue(TABLE_NAME, "060", "R302"));
            Codes.Add("001", iniFile.IniReadValue(TABLE_NAME, "001", "E130"));
            Codes.Add("002", iniFile.IniReadValue(TABLE_NAME, "002", "E130"));
            Codes.Add("003", iniFile.IniReadValue(TABLE_NAME, "003", "E130"));
            Codes.Add("004", iniFile.IniReadValue(TABLE_NAME, "004", "E130"));
            Codes.Add("005", iniFile.IniReadValue(TABLE_NAME, "005", "E130"));
            Codes.Add("006", iniFile.IniReadValue(TABLE_NAME, "006", "E130"));
            Codes.Add("007", iniFile.IniReadValue(TABLE_NAME, "007", "E130"));
            Codes.Add("008", iniFile.IniReadValue(TABLE_NAME, "008", "E130"));
            Codes.Add("017", iniFile.IniReadValue(TABLE_NAME, "017", "R130"));
            Codes.Add("018", iniFile.IniReadValue(TABLE_NAME, "018", "R130"));
            Codes.Add("019", iniFile.IniReadValue(TABLE_NAME, "019", "R130"));
            Codes.Add("020", iniFile.IniReadValue(TABLE_NAME, "020", "R130"));
            Codes.Add("021", iniFile.IniReadValue(TABLE_NAME, "021", "R130"));
            Codes.Add("022", iniFile.IniReadValue(TABLE_NAME, "022", "R130"));
            Codes.Add("023", iniFile.IniReadValue(TABLE_NAME, "023", "R130"));
            Codes.Add("024", iniFile.IniReadValue(TABLE_NAME, "024", "R130"));
        }

        /// <summary>
        /// Built on the first call. The file is read once, and later calls share the same table.
        /// </summary>
        public static CodeTable GetInstance()
        {
            if (instance == null)
            {
                instance = new CodeTable();
            }
            return instance;
        }
        
        public string this[long index]
        {
            get
            {
                // 55 becomes "55", which the string indexer then pads to "055".
                return this[index.ToString()];
            }
            set
            {
                this[index.ToString()] = value;
            }
        }

        public string this[string index]
        {
            get
            {
                // Receiver codes are keyed as three digits, so "55" and 55 both find "055".
                // Padding never trims, so a longer code like "1055" stays as it is and only
                // matches if it was set that way.
                index = index.PadLeft(3, '0');

                if (Codes.ContainsKey(index))
                {
                    return Codes[index];
                }
                // A code not in the table gives null rather than throwing, so callers must check
                // for it.
                return null;
            }
            set
            {
                // Padded the same way as the getter, so a value set under "7" is read back under
                // "007".
                index = index.PadLeft(3, '0');

                // Setting adds a new code or replaces an existing one. Changes stay in memory and
                // are not written to the file.
                if (!Codes.ContainsKey(index))
                {
                    Codes.Add(index, value);
                }
                else
                {
                    Codes[index] = value;
                }
            }
        }
    }
}
