/*
 * Holds a name, a ZTName and a logical name as settable strings.
 */
namespace D9.DAL.Master
{
    public class CreateEntity
    {
        public string name { get; set; }
        public string ZTName { get; set; }
        public string LogicalName { get; set; }
    }
}
