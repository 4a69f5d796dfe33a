/*
 * Wraps a storage file as a scope file, giving it a fixed icon name and returning no parsed
 * contents.
 */
using System.Xml.Serialization;
using NLog;
using WelriVik.Parameter;
using PCLExt.FileStorage;

namespace WelriVik.Parameter
{
    internal class ScopeFile : BaseFile
    {
        public ScopeFile(IFile file): base(file)
        {
        }

        public string IconSource => "Composite_Scope.png";

        public ScopeProgram FileContents => null;
    }
}
