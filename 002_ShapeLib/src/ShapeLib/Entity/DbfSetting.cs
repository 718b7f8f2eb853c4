/*
 * Collects the date and the ordered field list that DbfHeader's constructor turns into header
 * values for a new DBF.
 */
using System;
using System.Collections.Generic;

namespace ShapeLib.Entity
{
    public class DbfSetting
    {
        public DateTime LastUpdate { get; set; } = DateTime.Now;

        public List<FieldSetting> Fields { get; set; } = new List<FieldSetting>();

        /// <summary>
        /// Fields keep insertion order, which becomes both descriptor order and column order in
        /// every record.
        /// </summary>
        public void AddField(string name, byte len, byte decimalLen, AttributeType type)
        {
            var setting = new FieldSetting()
            {
                Name = name,
                Length = len,
                DecimalLength = decimalLen,
                Type = type
            };
            Fields.Add(setting);
        }
    }
}
