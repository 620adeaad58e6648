using System.Runtime.CompilerServices;

namespace Buffers
{
    /// <summary>
    /// Writable array view over back-to-back EntryRecord3 records, starting at the wrapped record.
    /// </summary>
    internal struct EntryArray
    {
        private EntryRecord3 record;

        public EntryArray(EntryRecord3 record)
        {
            this.record = record;
        }

        [SpecialName]
        public static EntryArray FromRecord(EntryRecord3 record)
        {
            EntryArray array = new EntryArray(record);
            return array;
        }

        [SpecialName]
        public static EntryRecord3 GetRecords(EntryArray array)
        {
            EntryRecord3 result = array.record;
            return result;
        }

        public EntryRecord3 GetRecordAlias()
        {
            return this.record;
        }
    }
}
