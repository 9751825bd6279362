/*
 * Registers a process-wide handler before normal startup runs. The handler writes an unhandled
 * exception's message, and whether the runtime is terminating, to the console; it cannot prevent
 * termination.
 */
using System;
using System.Windows;

namespace ColorDataTool
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {

    #region Variables/Properties
    #endregion

    #region Events

    #region Create a global exception handler to catch any debug and runtime errors
    protected override void OnStartup(StartupEventArgs e)
    {
      //set up global exception handling
      AppDomain currentDomain = AppDomain.CurrentDomain;
      currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);

      base.OnStartup(e);
    }

    static void MyHandler(object sender, UnhandledExceptionEventArgs args)
    {
      // The cast assumes the thrown object is a CLR Exception; any other object would make this
      // line throw.
      Exception e = (Exception)args.ExceptionObject;
      Console.WriteLine("Unhandled CLR exception: " + e.Message);
      Console.WriteLine("Runtime terminating: {0}", args.IsTerminating);
    }
    #endregion

    #endregion
  }
}
