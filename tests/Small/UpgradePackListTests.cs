using System;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace D9.Tests.Small
{
    public class UpgradePackListTests
    {
        [Fact]
        public void NotInPackListNamesTheInstalledPacksThatTheUpgradeLacks()
        {
            // The rule reads no form state, so the wizard is not built (that needs a display);
            // it is reached by name, as the tests do not reference Windows Forms.
            Type type = Type.GetType("ElreRia.UpgradePackage.frmMain, UpgradePackage", true);
            object form = FormatterServices.GetUninitializedObject(type);
            MethodInfo notInPackList = type.GetMethod("notInPackList");

            Assert.Equal("A,C", notInPackList.Invoke(form, new object[] { "A,B,C", "B,D" }));
            Assert.Equal(string.Empty, notInPackList.Invoke(form, new object[] { string.Empty, "B" }));
        }
    }
}
