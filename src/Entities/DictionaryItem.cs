namespace NordeFen.UnattendedWeighing.Entities
{
    /// <summary>
    /// A dictionary type such as "EntryGate", by which its items are looked up.
    /// </summary>
    public class DictType
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string TypeName { get; set; }
        public string Remark { get; set; }
    }

    public class DictionaryItem
    {
        public int Id { get; set; }
        public string DictType { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Sort { get; set; }
        public string Remark { get; set; }
    }
}
