/*
 * Holds an archive's setpoints. Load reads count consecutive records from the current stream
 * position and appends them, and Save writes them back in list order. Sort orders entries by
 * ascending communication-object number, and Serialize calls it before saving. Find returns the
 * first entry for an object, or null.
 */
using System;
using System.IO;
using FenteVo.Controller.Common;
using System.Collections.Generic;

namespace FenteVo.Controller.Archives
{
    public class SetpointDataCollection : List<SetpointData>
    {
        public SetpointData Find(CommunicationObject communicationObject)
        {
            return Find(data => data.CommunicationObject == communicationObject);
        }

        public void Load(Stream stream, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Add(SetpointData.Load(stream));
            }
        }

        public void Save(Stream stream)
        {
            foreach (SetpointData data in this)
            {
                data.Save(stream);
            }
        }

        public void Sort()
        {
            Sort(CompareSetpointsData);
        }

        private static int CompareSetpointsData(SetpointData first, SetpointData second)
        {
            return first.CommunicationObject.Number.CompareTo(second.CommunicationObject.Number);
        }
    }
}
