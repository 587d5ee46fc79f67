/*
 * A script tag that saves its rendered body text as a file in a skins subfolder of the
 * Galbenia.Web resource directory, then writes the saved path to the output. DoTag needs the Name
 * property to be set and an OutputDir value in the script context beforehand.
 */
using System;
using System.IO;
using System.Text;

namespace Galbenia.Web.Script.Core
{
    /// <summary>
    /// 生成文件
    /// </summary>
    public class MakeSkin : Tag
    {
        /// <summary>
        /// Writes the tag body to skins\&lt;OutputDir&gt;\&lt;Name&gt;, under the Galbenia.Web
        /// resource path taken relative to the application folder.
        /// </summary>
        public override void DoTag(HtmlTextWriter writer)
        {
            // Name is the output file name, although the exception reports the attribute as
            // OutputFilename.
            if (String.IsNullOrEmpty(name))
            {
                throw new MissingAttributeException("OutputFilename");
            }
            string outputDir = (string)context["OutputDir"];
            if (String.IsNullOrEmpty(outputDir))
            {
                throw new ScriptException("没有传入变量 OutputDir");
            }
            string assemblyResourceVirtualPath = (string)Configuration.GalbeniaWebSection.ApplicationSettings.AssemblyResourcePaths["Galbenia.Web"];
            string resourceDir = Path.GetDirectoryName(context.Request.PhysicalApplicationPath);
            // The configured path is joined to the application folder and normalized, so C:\app\
            // with ..\res resolves to C:\res.
            resourceDir = Path.GetFullPath(Path.Combine(resourceDir, assemblyResourceVirtualPath));
            resourceDir = Path.Combine(resourceDir, @"skins\" + outputDir);
            string destPath = Path.Combine(resourceDir, name);
            string body = GetBodyText(writer.Indenting);
            // Encoding.Default is the system code page on .NET Framework, not UTF-8, and any
            // existing file is overwritten.
            File.WriteAllText(destPath, body, Encoding.Default);
            writer.WriteText(destPath + " 生成成功");
            writer.WriteBr();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string name;
    }
}
