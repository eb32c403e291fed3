/*
 * Holds a security object's full record: account number, contacts, contract and payment data,
 * state flags and comments. The reader constructor fills every field from one row, SecurityObject
 * adds an Id from the ObjectGUID column, and SecurityNumberedObject adds a row number. The three
 * ForceUpdate-tagged flags are never read from a row. GetForceUpdateFields reflects over those
 * flags and joins the field names of the ones that are set into a quoted string.
 */
using QuariRo.WebApi.DataAccess;
using System;
using System.Data.SqlClient;
using QuariRo.WebApi.Attributes;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Interfaces;
using System.Data;
using System.Reflection;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace QuariRo.WebApi.Models
{
    public class SecurityObject : SecurityObjectBaseData
    {
        public String Id { get; set; }

        public SecurityObject() : base() { }

        public SecurityObject(ColumnsDictionary cols, SqlDataReader r):
            base(cols, r)
        {
            // GetValue returns the column as an object, so this takes its text form, with a Guid
            // coming out in its hyphenated form.
            Id = r.GetValue(cols.GetFieldIndex("ObjectGUID")).ToString();
        }
    }

    public class SecurityObjectBaseData
    {
        public SecurityObjectBaseData() { }

        /// <summary>
        /// ObjectNumber and EventTemplateName are read with direct reader calls and throw if NULL,
        /// while every other column goes through DbHelper's nullable readers.
        /// </summary>
        public SecurityObjectBaseData(ColumnsDictionary cols, SqlDataReader r)
        {
            int accNumber = 0;
            // ObjectNumber is stored as text and must parse as a decimal integer: "0123" gives
            // 123, while "1A2F" throws a SkipElementException that quotes the raw text.
            if (!int.TryParse(r.GetString(cols.GetFieldIndex("ObjectNumber")), out accNumber))
            {
                throw new SkipElementException(
                    string.Format("Can't read account number with HEX: '{0}'", 
                    r.GetString(cols.GetFieldIndex("ObjectNumber"))));
            }
            AccountNumber = accNumber;
            CloudObjectID = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("CloudObjectID"));
            Name = DbHelper.GetNullableString(r, cols.GetFieldIndex("Name"));
            Address = DbHelper.GetNullableString(r, cols.GetFieldIndex("Address"));
            Phone1 = DbHelper.GetNullableString(r, cols.GetFieldIndex("Phone1"));
            Phone2 = DbHelper.GetNullableString(r, cols.GetFieldIndex("Phone2"));
            ObjectPassword = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjectPassword"));
            TypeName = DbHelper.GetNullableString(r, cols.GetFieldIndex("ObjTypeName"));
            EventTemplateName = r.GetString(cols.GetFieldIndex("EventTemplateName"));
            IsArm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsArm"));
            IsFire = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsFire"));
            IsPanic = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsPanic"));
            DeviceTypeName = DbHelper.GetNullableString(r, cols.GetFieldIndex("DeviceTypeName"));
            ControlTime = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("ControlTime"));
            CTIgnoreSystemEvent = DbHelper.GetNullableBool(r, cols.GetFieldIndex("CTIgnoreSystemEvent"));
            Disabled = DbHelper.GetNullableBool(r, cols.GetFieldIndex("Disabled"));
            DisableReason = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("DisableReason"));
            DisableDate = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("DisableDT"));
            AutoEnable = DbHelper.GetNullableBool(r, cols.GetFieldIndex("AutoEnable"));
            AutoEnableDate = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("AutoEnableDT"));
            ContractNumber = DbHelper.GetNullableString(r, cols.GetFieldIndex("ContractNumber"));
            ContractPrice = DbHelper.GetNullableDecimal(r, cols.GetFieldIndex("ContractPrice"));
            MoneyBalance = DbHelper.GetNullableDecimal(r, cols.GetFieldIndex("MoneyBalance"));
            PaymentDate = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("PaymentDate"));
            DebtInformLevel = DbHelper.GetNullableInt32(r, cols.GetFieldIndex("DebtInformLevel"));
            CommentForOperator = DbHelper.GetNullableString(r, cols.GetFieldIndex("CommentForOperator"));
            CommentForGuard = DbHelper.GetNullableString(r, cols.GetFieldIndex("CommentForGuard"));
            CustomersComment = DbHelper.GetNullableString(r, cols.GetFieldIndex("CustomersComment"));
            MapFileName = DbHelper.GetNullableString(r, cols.GetFieldIndex("MapFileName"));
            WebLink = DbHelper.GetNullableString(r, cols.GetFieldIndex("WebLink"));
            TransmitterID = DbHelper.GetNullableString(r, cols.GetFieldIndex("TransmitterID"));
            IsStateArm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsStateArm"));
            // A NULL alarm state becomes false, because IsStateAlarm is not nullable.
            IsStateAlarm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsStateAlarm")) ?? false;
            IsStatePartArm = DbHelper.GetNullableBool(r, cols.GetFieldIndex("IsStatePartArm"));
            StateArmDisArmDateTime = DbHelper.GetNullableDateTime(r, cols.GetFieldIndex("StateArmDisArmDateTime"));
        }

        /// <summary>
        /// AccountNumber is nullable, yet the reader constructor always sets it, since it throws
        /// instead of leaving the value null.
        /// </summary>
        public int? AccountNumber { get; set; }
        public int? CloudObjectID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string TypeName { get; set; }
        public bool? IsFire { get; set; }
        public bool? IsArm { get; set; }
        public bool? IsPanic { get; set; }
        public string DeviceTypeName { get; set; }
        public string EventTemplateName { get; set; }
        public string ContractNumber { get; set; }
        public decimal? ContractPrice { get; set; }
        public decimal? MoneyBalance { get; set; }
        public DateTime? PaymentDate { get; set; }
        public int? DebtInformLevel { get; set; }
        public string ObjectPassword { get; set; }
        public bool? Disabled { get; set; }
        public int? DisableReason { get; set; }
        public DateTime? DisableDate { get; set; }
        public bool? AutoEnable { get; set; }
        public DateTime? AutoEnableDate { get; set; }
        public int? ControlTime { get; set; }
        public string CustomersComment { get; set; }
        public string CommentForOperator { get; set; }
        public string CommentForGuard { get; set; }
        public string MapFileName { get; set; }
        public string WebLink { get; set; }
        public bool? CTIgnoreSystemEvent { get; set; }
        public bool? IsStateArm { get; set; }
        /// <summary>
        /// IsStateAlarm is the only plain bool among the state fields, so it always serializes as
        /// true or false, never as null.
        /// </summary>
        public bool IsStateAlarm { get; set; }
        public bool? IsStatePartArm { get; set; }
        public DateTime? StateArmDisArmDateTime { get; set; }

        /// <summary>
        /// Each flag's attribute names the data field it stands for. The constructor never sets
        /// these flags, so they stay false until a caller sets them.
        /// </summary>
        [ForceUpdate("ContractPrice")]
        public bool IsContractPriceForceUpdate { get; set; }
        [ForceUpdate("MoneyBalance")]
        public bool IsMoneyBalanceForceUpdate { get; set; }
        [ForceUpdate("PaymentDate")]
        public bool IsPaymentDateForceUpdate { get; set; }
        /// <summary>
        /// Filled from the row but never written to JSON.
        /// </summary>
        [JsonIgnore]
        public string TransmitterID { get; set; }

        /// <summary>
        /// GetType gives the runtime type, so tagged properties declared in a subclass are found
        /// too. The attribute check runs first, so GetValue is called only on tagged properties.
        /// Its result is unboxed to bool, which throws if the attribute is ever put on a property
        /// of another type.
        /// </summary>
        public string GetForceUpdateFields()
        {
            var props = GetType().GetProperties();
            var namedProps = props.Select(prop => new
            {
                prop,
                attr = prop.GetCustomAttributes(typeof(ForceUpdateAttribute), false).FirstOrDefault()
            });
            var checkedProps = namedProps.Where(a =>
                                   (a.attr != null && (bool)a.prop.GetValue(this) == true));
            var fields = checkedProps.Select(a => ((ForceUpdateAttribute)a.attr).Field);
            // The names are joined with a single quote and wrapped in one more, in the order
            // reflection returns them. With ContractPrice and PaymentDate set the result is
            // 'ContractPrice'PaymentDate', with only MoneyBalance set it is 'MoneyBalance', and
            // with none set it is ''.
            return "'" + string.Join("'", fields.ToList()) + "'";
        }
    }
}
