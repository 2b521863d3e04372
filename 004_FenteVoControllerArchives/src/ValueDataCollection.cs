/*
 * Holds an archive's values. Load reads count consecutive value records from the current position
 * and appends them, and Save writes them in list order. Sort orders entries by ascending
 * communication-object number before Serialize saves them. Find returns the first entry for an
 * object, or null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Archives
{
    public class ValueDataCollection : List<ValueData>
    {
        public ValueData Find(CommunicationObject communicationObject)
        {
            return Find(data => data.CommunicationObject == communicationObject);
        }

        public void Load(Stream stream, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Add(ValueData.Load(stream));
            }
        }

        public void Save(Stream stream)
        {
            foreach (ValueData data in this)
            {
                data.Save(stream);
            }
        }

        public void Sort()
        {
            Sort(CompareValuesData);
        }

        private static int CompareValuesData(ValueData first, ValueData second)
        {
            return first.CommunicationObject.Number.CompareTo(second.CommunicationObject.Number);
        }
    }
}
