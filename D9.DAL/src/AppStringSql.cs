/*
 * Builds a T-SQL batch that sets @Path and @lvl for a new child row under @ParID. The table name
 * replaces {0} and the parent key column replaces {1}. The caller must supply @ParID and run the
 * batch before reading those variables.
 */
using System.Text;
using Galbenia.Web.Script;

namespace D9.DAL
{
    public class AppStringSql
    {
        public static string GetBasePathSql(string typeTbName, string parColumnName)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("  DECLARE @MaxSonPath NUMERIC(25,0),@lvl INT,@Path VARCHAR(50),@allPath VARCHAR(25)='00000' ");
            sb.AppendLine("  SELECT @MaxSonPath=CAST(RIGHT(MAX(path),5) AS NUMERIC(10,0))+1,@lvl =MAX(lvl) FROM {0} WHERE ParID=@ParID  ");
            sb.AppendLine("  IF(@maxSonpath IS NULL)  ");
            sb.AppendLine("    SELECT @Path=(PATH+'00001'),@lvl =lvl+1 FROM {0} WHERE {1}=@ParID ");//--ID为表的主键,如果是字典表就是 CodeID
            sb.AppendLine("  ELSE ");
            sb.AppendLine("  BEGIN ");
            // Left-pads the next sibling number to five digits, which is then appended to the
            // parent's path. For example, a highest sibling path ending 00007 gives 8 and then
            // 00008.
            sb.AppendLine("    SET @Path=LEFT(@allpath,5-LEN(@MaxSonPath))+CAST(@MaxSonPath AS VARCHAR(max)) ");
            sb.AppendLine("    SELECT @Path=[path]+ @Path FROM {0}  WHERE {1}=@ParID \t ");//--ID为表的主键,如果是字典表就是 CodeID
            sb.AppendLine("  END ");
            return string.Format(sb.ToString(), typeTbName, parColumnName);

        }
    }
}
