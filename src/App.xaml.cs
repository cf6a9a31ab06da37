/*
 * Records crashes by subscribing, at startup, to the dispatcher, app-domain and task-scheduler
 * unhandled-exception events. Each handler passes its exception and a source label to
 * LogException, which appends an entry to crash.log in a folder under local application data. The
 * handlers and the logger swallow their own failures, so a logging error cannot raise a second
 * exception. A button click handler also sets the static Utilities.newStrength flag.
 */
using System;
using System.Windows;

namespace RaltaRo
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    private void customStrength_Btn_Click(object sender, RoutedEventArgs e)
    {
      Utilities.newStrength = true;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);
      // Log unhandled exceptions for diagnostics
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
      // Covers exceptions thrown on the UI dispatcher thread.
      this.DispatcherUnhandledException += App_DispatcherUnhandledException;
      // Fires when a faulted task's exception was never observed, typically once the task is
      // finalized.
      System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
    }

    private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      try { LogException(e.Exception, "DispatcherUnhandledException"); } catch { }
      // Let crash propagate after logging can't swallow silently
      e.Handled = false;
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      try
      {
        // A thrown object that is not an Exception becomes null here and is logged as a null
        // exception object.
        var ex = e.ExceptionObject as Exception;
        LogException(ex, "CurrentDomain_UnhandledException");
      }
      catch { }
    }

    private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
    {
      try { LogException(e.Exception, "UnobservedTaskException"); } catch { }
    }

    private void LogException(Exception? ex, string source)
    {
      try
      {
        var logDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PLP-NoTas");
        System.IO.Directory.CreateDirectory(logDir);
        var logPath = System.IO.Path.Combine(logDir, "crash.log");
        // Append mode keeps earlier entries, and the using block closes the file after each entry.
        using (var sw = new System.IO.StreamWriter(logPath, append: true))
        {
          sw.WriteLine("----");
          sw.WriteLine($"{DateTime.Now:s} [{source}]");
          if (ex != null)
          {
            sw.WriteLine(ex.GetType().FullName + ": " + ex.Message);
            sw.WriteLine(ex.StackTrace);
            // Only one level of inner exception is written, so any deeper ones are dropped.
            if (ex.InnerException != null)
            {
              sw.WriteLine("InnerException: " + ex.InnerException.GetType().FullName + ": " + ex.InnerException.Message);
              sw.WriteLine(ex.InnerException.StackTrace);
            }
          }
          else
          {
            sw.WriteLine("Exception object was null");
          }
          sw.Flush();
        }
      }
      catch { }
    }
  }
}
