/*
 * Runs PowerShell commands inside a runspace loaded with one of two management snap-ins and prints
 * their output as text for a calling process. It exits quietly unless an agent executable exists
 * under the directory named by the PATROL_HOME environment variable. With args[1] equal to 1, it
 * runs one script built from the remaining arguments and reports success or failure with "1" or
 * "0". With any other args[1], it runs one command per line read from standard input until input
 * ends, closing each answer with a "<---#--->" line. The static fields carry the trace flag, the
 * trace path and the first-run state across these steps.
 */
namespace cmdlet
{
    using System;

    using System.IO;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Collections.ObjectModel;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Policy;
    using System.Text;
    

    class Program
    {
        /// <summary>
        /// Every place that creates the trace file reuses these two fields, and Trace_Info replaces
        /// sw with a new writer on each call.
        /// </summary>
        static FileStream fs;
        static StreamWriter sw;
        /// <summary>
        /// Tracing writes only when this is 1. It comes from args[2] in single mode and from the
        /// first character of each line in loop mode.
        /// </summary>
        static int DebugFlag;
        static string cmdletTrace;
        /// <summary>
        /// Set true in Main and cleared after the loop writes its header, so a run writes the
        /// header at most once.
        /// </summary>
        static bool FirstTimeExecute;
        /// <summary>
        /// Opens, appends and closes the file on every call, so each line is on disk at once.
        /// cmdletTrace must hold the path before any call made while DebugFlag is 1.
        /// </summary>
        static void Trace_Info(string TraceString)
        {
            if (DebugFlag == 1)
            {
                sw = File.AppendText(cmdletTrace);
                sw.WriteLine(TraceString);
                sw.Close();
            }
        }
        static void Main(string[] args)
        {
            String pa_home = Environment.GetEnvironmentVariable("PATROL_HOME");
            // The path is built by plain concatenation, so the variable's value must end in a
            // backslash for the check to find the file.
            String PatrolexePath = pa_home + "bin\\PatrolAgent.exe";
            bool exists = System.IO.File.Exists(PatrolexePath);
            if (exists == false)
            {
                // A missing agent ends the run with exit code 0 and no output.
                System.Environment.Exit(0);
            }
            FirstTimeExecute = true;
            RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
            PSSnapInException PsSnapException = null;         

            // args[0] must be an integer. 2007 selects the first snap-in, and any other value
            // selects the second.
            int exversion =  int.Parse(args[0]);
            if (exversion == 2007)
            {
                runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out PsSnapException); // exch2k7
            }
            else
            {
                runspaceConfiguration.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out PsSnapException); // exch2010
            }
            Runspace runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
            // In loop mode every line runs in this one runspace, so state set by one command stays
            // visible to later ones.
            runspace.Open();

            int Flag;
            int i = 0;

            // With fewer than two arguments, no command runs and the program ends.
            if (args.Length >= 2)
            {
                Flag = int.Parse(args[1]);
                // cmdlet command passed as input from CommandLine
                if (Flag == 1)
                {
                    cmdletTrace = pa_home + "bin\\MSEXCHCmdlet.txt";
                    bool traceexists = System.IO.File.Exists(cmdletTrace);
                    // args[2] must be present in this mode, and only the value 1 turns tracing on.
                    DebugFlag = int.Parse(args[2]);
                    if ((DebugFlag == 1) && (!traceexists))
                    {
                        cmdletTrace = pa_home + "bin\\MSEXCHCmdlet.txt";
                        // FileMode.Append creates the file if it is missing. The writer is closed
                        // at once because only the creation matters.
                        fs = new FileStream(cmdletTrace, FileMode.Append, FileAccess.Write, FileShare.Write);
                        sw = new StreamWriter(fs, Encoding.ASCII);
                        sw.Close();
                        fs.Close();
                    }
                    string cmdNameAndParameters = "";
                    // For example, the args "2010 1 0 Get-Mailbox -Identity x" give " Get-Mailbox
                    // -Identity x"; the leading space does not affect parsing.
                    for (i = 3; i < args.Length; i++)
                    {
                        cmdNameAndParameters += " " + args[i];
                    }
                    Trace_Info("Input Argument command : " + cmdNameAndParameters);
                    Pipeline pipelinet = runspace.CreatePipeline();
                    try
                    {
                        pipelinet.Commands.AddScript(cmdNameAndParameters);
                        // Out-String turns the output into text, so each result's BaseObject
                        // prints as a string.
                        pipelinet.Commands.Add("Out-String");
                        Collection<PSObject> resultst = pipelinet.Invoke();
                        //Check for Error
                        if ((pipelinet.Error != null) && (pipelinet.Error.Count > 0))
                        {
                            // The caller reads the first line: "0" means failure, followed by one
                            // line per error record.
                            Console.WriteLine("0");  // Indicate Failure
                            Collection<object> errors = pipelinet.Error.ReadToEnd();
                            foreach (object value in errors)
                            {
                                Console.WriteLine(value.ToString());
                                Trace_Info("Error : " + value.ToString());
                            }
                        }
                        else
                        {
                            Trace_Info("Command successfully executed");
                            // No Error Indicate Success
                            foreach (PSObject result in resultst)
                            {
                                Trace_Info("Input Command Results: " + result.BaseObject.ToString());
                                // "1" is printed once per result object, so a command with no
                                // results prints nothing.
                                Console.WriteLine("1");
                            }
                        }
                        pipelinet.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // An exception from the pipeline also starts the output with "0", followed
                        // by the message.
                        Console.WriteLine("0");

                        string exception = string.Format("\r\nError in script : {0}\r\n", ex.Message);
                        Trace_Info(exception);
                        Console.WriteLine(exception);
                        pipelinet.Dispose();
                    }
                }
                else
                {
                    // Creates a Cmdlet Command object from Console Input
                    while (true)
                    {
                        string inputLine = Console.ReadLine();
                        // The end of standard input ends the program.
                        if (inputLine == null)
                        {
                            break;
                        }
                        // Each input line is expected as "<digit><any char><command>", for example
                        // "1 Get-Mailbox". The first character is the trace flag, and the second
                        // character is skipped. A shorter line has an empty flag or command.
                        string DebugValue = inputLine.Substring(0, Math.Min(1, inputLine.Length));
                        // For example, "1 Get-Mailbox" gives the flag "1" and the command
                        // "Get-Mailbox". A one-character line like "x" gives an empty command.
                        string cmdNameAndParameters = inputLine.Substring(Math.Min(2, inputLine.Length));
                        try
                        {
                            DebugFlag = int.Parse(DebugValue);
                        }
                        catch (Exception ex)
                        {
                            // When the flag character is not a digit, tracing is forced on to
                            // record the bad line and then reset to 0. The command part still runs
                            // below.
                            DebugFlag = 1;
                            if (FirstTimeExecute == true)
                            {
                                cmdletTrace = pa_home + "bin\\MSEXCHCmdlet.txt";
                                fs = new FileStream(cmdletTrace, FileMode.Append, FileAccess.Write, FileShare.Write);
                                sw = new StreamWriter(fs, Encoding.ASCII);
                                sw.Close();
                                fs.Close();
                                Trace_Info("********** Start of Cmdlet Trace ************");
                                FirstTimeExecute = false;
                            }
                            Trace_Info("Exception Input command : " + inputLine);
                            string exceptionvalue = string.Format("\r\nError in script : {0}\r\n", ex.Message);
                            Console.WriteLine(exceptionvalue);
                            // The separator that ends this answer is written once, after the
                            // command on this line has run.
                            Trace_Info(exceptionvalue);
                            Trace_Info("<---#---> ");
                            DebugFlag = 0;
                        }
                        // Creates the trace file and writes its header the first time a line asks
                        // for tracing.
                        if ((DebugFlag == 1) && (FirstTimeExecute == true))
                        {
                            cmdletTrace = pa_home + "bin\\MSEXCHCmdlet.txt";
                            fs = new FileStream(cmdletTrace, FileMode.Append, FileAccess.Write, FileShare.Write);
                            sw = new StreamWriter(fs, Encoding.ASCII);
                            sw.Close();
                            fs.Close();
                            Trace_Info("********** Start of Cmdlet Trace ************" );
                            FirstTimeExecute = false;
                        }
                        Trace_Info("Input command : " + inputLine);
                        // Each line gets a fresh pipeline, which is disposed after the line has
                        // run.
                        Pipeline pipeline = runspace.CreatePipeline();
                        try
                        {
                            pipeline.Commands.AddScript(cmdNameAndParameters);
                            pipeline.Commands.Add("Out-String");
                            Collection<PSObject> results = pipeline.Invoke();
                            //Check for Error
                            if ((pipeline.Error != null) && (pipeline.Error.Count > 0))
                            {
                                Collection<object> errors = pipeline.Error.ReadToEnd();
                                foreach (object value in errors)
                                {
                                    // In loop mode, errors are marked with an "Error: " prefix
                                    // instead of a leading "0".
                                    Console.WriteLine("Error: " + value.ToString() + "\n");
                                    Trace_Info("Error : " + value.ToString());

                                }
                            }
                            else
                            {
                                foreach (PSObject obj in results)
                                {

                                    Console.WriteLine(obj.BaseObject.ToString());
                                    // Flushing each line lets the reading process see the output
                                    // without waiting for the buffer to fill.
                                    Console.Out.Flush();
                                    Trace_Info("Input Command Results: " + obj.BaseObject.ToString());
                                }
                            }
                            // The separator closes every answer, whether it succeeded or failed,
                            // so the caller knows where one command's output ends.
                            Console.WriteLine("<---#--->");
                            Console.Out.Flush();
                            Trace_Info("<---#---> ");
                            pipeline.Dispose();
                        }
                        catch (Exception ex)
                        {
                           
                            string exceptionvalue = string.Format("\r\nError in script : {0}\r\n", ex.Message);
                            Console.WriteLine(exceptionvalue);
                            // The exception path writes the same separator, so the caller never
                            // waits on a line that does not come.
                            Console.WriteLine("<---#--->");
                            Trace_Info(exceptionvalue);
                            Trace_Info("<---#---> ");
                            pipeline.Dispose();
                        }
                    }
                }
            }
        }
    }

}
