/*
 * Holds two process-wide static connection strings that start out empty.
 */
namespace GarveVio
{
    public class dbInfo
    {

      public static  string masterDbConStr  =string.Empty;
      public static string produceDbConStr = string.Empty;           
    }
}
