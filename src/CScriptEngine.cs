using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Compiles one C# source file in memory the first time Run is called and invokes static public
    /// methods from the result.
    /// </summary>
    public class CScriptEngine
    {
        // this is where we store the script in memory
        private Assembly m_assembly;
        private string[] m_references;
        private string m_filename;

        public CScriptEngine(string filename)
        {
            m_filename = filename;
            // The running executable is referenced, so the script can use types from this program.
            m_references = new string[] 
            {
                "System.dll",
                "System.Windows.Forms.dll",
                Application.ExecutablePath
            };
        }

        /// <summary>
        /// Invoke a method on the already compiled code and return the error code
        /// </summary>
        /// <param name="className"></param>
        /// <param name="methodName"></param>
        /// <param name="argv"></param>
        /// <returns>error code</returns>
        public int Run(
            string className,
            string methodName,
            object[] argv
            )
        {
            // referring to previously compiled script
            if (m_assembly == null)
                m_assembly = this.Compile();

            // Compile returned null because the source had errors or the compiler threw. Because
            // m_assembly stays null, every later Run tries to compile again.
            if (m_assembly == null) return -1;
            
            Type c;
            try
            { 
                c = m_assembly.GetType(className);
            }
            catch (Exception)
            {
                return -1;
            }

            if (c == null) return -1;
            object result = null;

            try
            {
                // Only public static methods are found. Any exception from lookup or from the
                // method itself is turned into -1.
                result = c.InvokeMember(methodName,
                    BindingFlags.InvokeMethod |
                    BindingFlags.Static | BindingFlags.Public,
                    null, null, argv);
            }
            catch (Exception)
            {
                return -1;
            }

            // The method must return an int. A void method returns null here, and a non-int result
            // makes this cast throw.
            return (int)result;
        }

        /// <summary>
        /// Returns null, after printing why, when compilation throws or reports any error. Warnings
        /// alone do not fail it, because TreatWarningsAsErrors is false.
        /// </summary>
        private Assembly Compile()
        {
            // how we want the script to be compiled
            CompilerParameters cp = new CompilerParameters();
            
            cp.ReferencedAssemblies.AddRange(m_references);
            cp.GenerateInMemory = true;
            cp.TreatWarningsAsErrors = false;
            cp.WarningLevel = 4;

            // actual compilation step
            CompilerResults cr;

            try
            {
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
                cr = provider.CompileAssemblyFromFile(cp, m_filename);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                cr = null;
            }

            if (cr != null)
            {
                if (cr.Errors.Count != 0)
                {
                    // errors on compilation
                    foreach (CompilerError err in cr.Errors)
                    {
                        Console.WriteLine(err.ToString());
                    }
                }
                else
                {
                    // all is well
                    return cr.CompiledAssembly;
                }
            }
        
            return null;
        }
    }
}
