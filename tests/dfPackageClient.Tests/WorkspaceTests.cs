/*
 * Checks that a new workspace resolves AppSrc under its folder, and that library entries in its
 * .sws file ignore case when found or added and are renumbered when one is removed.
 */
using DataFlex;
using System.IO;
using Xunit;

namespace dfPackageClient.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void LibrariesAreAddedOnceFoundWithoutCaseAndRemovedWithoutGaps()
        {
            string folder = Packages.NewFolder();
            DataFlexWorkspace ws = DataFlexWorkspace.CreateNewWorkspace("19.1", folder, "Lib.sws", "Lib");
            Assert.Equal(Path.Combine(folder, "AppSrc"), ws.FullyQualifiedWsPath(ws.AppSrcPath));

            ws.AddLibrary("Libraries\\A\\A.sws");
            ws.AddLibrary("Libraries\\B\\B.sws");
            // This path differs only in case from the first, so it is not added and Lib3 stays
            // empty.
            ws.AddLibrary("libraries\\a\\a.sws");
            Assert.True(ws.FindLibrary("LIBRARIES\\B\\B.SWS"));
            IniFile sws = new IniFile(Path.Combine(folder, "Lib.sws"));
            Assert.Equal("", sws.Read("Lib3", "Libraries"));

            // Removing Lib1 moves B up into Lib1 and leaves Lib2 empty, while the Version property
            // is kept.
            ws.RemoveLibrary("Libraries\\A\\A.sws");
            Assert.False(ws.FindLibrary("Libraries\\A\\A.sws"));
            Assert.Equal("Libraries\\B\\B.sws", sws.Read("Lib1", "Libraries"));
            Assert.Equal("", sws.Read("Lib2", "Libraries"));
            Assert.Equal("19.1", sws.Read("Version", "Properties"));
        }
    }
}
