using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using HookStuff;
using System.Threading;

namespace NormeZa.Last.KeyHook
{
  /// <summary>
  /// Runs a low-level keyboard hook on its own thread, which has a hidden window and message loop.
  /// Arrow key-downs are queued and raised on a separate despatcher thread in press order.
  /// </summary>
  class Hooker : NativeWindow
  {
    // Taken from winuser.h
    const int KeyDown = 0x0100;
    const int LeftArrow = 0x25;
    const int RightArrow = 0x27;
    const int WS_CLIPCHILDREN = 0x02000000;

    readonly LocalWindowsHook keyboardHook = new LocalWindowsHook(HookStuff.HookType.WH_KEYBOARD_LL);
    readonly object initializedLock = new object();
    readonly Queue<ArrowKeyEventArgs> despatchQueue = new Queue<ArrowKeyEventArgs>();
   
    event EventHandler<ArrowKeyEventArgs> arrowKeyHandlers;
    public event EventHandler<ArrowKeyEventArgs> ArrowKey
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { arrowKeyHandlers += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { arrowKeyHandlers -= value; }
    }



    /// <summary>
    /// Create a hidden window in a seperate thread with a message loop.
    /// This is neccesary for the keyboard hook to be installed
    /// </summary>
    public void Start()
    {
      Thread t = new Thread(ThreadEntry);
      t.IsBackground = true;
      t.Start();
      // Blocks until the hook thread reports, then rethrows any setup exception on the caller's
      // thread.
      WaitUntilInitialized();     
    }

    bool initialized;
    Exception initializedException;

    /// <summary>
    /// Wait until the ThreadEntry has initialized the window
    /// and hook
    /// </summary>
    void WaitUntilInitialized()
    {
      lock (initializedLock)
      {
        // The flag is re-checked, so a Pulse sent before this Wait starts is not missed.
        while (!initialized) {
          Monitor.Wait(initializedLock);
        }
      }
      if (initializedException != null) throw initializedException;
    }

    void ThreadEntry()
    {
      try
      {
        CreateParams cp = new CreateParams();
        cp.Caption = "NormeZa RCInterceptor Hidden window";
        cp.ClassName = null;
        // An extreme position and zero size keep the window off screen.
        cp.X = Int32.MaxValue;
        cp.Y = Int32.MaxValue;
        cp.Height = 0;
        cp.Width = 0;
        cp.Style = WS_CLIPCHILDREN;
        CreateHandle(cp);
        InstallWindowsHook();
      }
      catch (Exception e) {
        Trace.TraceError("Error installing windows hook: {0}", e);
        initializedException = e;
      }
      finally {
        // This is set even on failure, so Start never waits forever.
        initialized = true;
        lock(initializedLock) {
          Monitor.Pulse(initializedLock);
        }
      }
      // Pumps messages on this thread, which the hook relies on. It runs even when setup failed.
      Application.Run();
    }

    void InstallWindowsHook()
    {
      IntPtr hInstance = Marshal.GetHINSTANCE(this.GetType().Module);
      keyboardHook.HookInvoked += new LocalWindowsHook.HookEventHandler(keyboardHook_HookInvoked);
      if (!keyboardHook.Install(hInstance, 0))
      {
        Trace.TraceError("InstallWindowsHook failed");
      }
      else
      {
        Trace.TraceInformation("Keyboard Hook installed");
      }
      // The despatcher starts even when Install returned false.
      Thread t = new Thread(ArrowKeyDespatcher);
      t.IsBackground = true;
      t.Start();
    }

    int keyboardHook_HookInvoked(object sender, HookEventArgs e)
    {
      int keyPressed = LocalWindowsHook.GetKeyPressed(e);
      if (e.wParam == KeyDown) {
        if (keyPressed == LeftArrow || keyPressed == RightArrow) {
          lock(despatchQueue) {
            // True means left arrow and false means right arrow.
            despatchQueue.Enqueue(new ArrowKeyEventArgs(keyPressed == LeftArrow));
            Monitor.Pulse(despatchQueue);
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Use a queue to despatch events so we don't have
    /// a situation where we're being reentrant into stopped or started track
    /// </summary>
    void ArrowKeyDespatcher()
    {
      while(true) {
        try{
          ArrowKeyEventArgs e;
          EventHandler<ArrowKeyEventArgs> p;
          lock(despatchQueue)
          {
            while(despatchQueue.Count == 0) {
              Monitor.Wait(despatchQueue);
            }
            e = despatchQueue.Dequeue();
          }
          // Handlers run on this one thread, so only one event is raised at a time, and with the
          // queue unlocked, so the hook goes on enqueuing while they run.
          p = arrowKeyHandlers;
          if (p != null) {
            p(this, e);
          }
        }
      catch(Exception e) {
        Trace.TraceError("Error sending ArrowKeyEvent: {0}", e);
      }
    }
    }
}
}
