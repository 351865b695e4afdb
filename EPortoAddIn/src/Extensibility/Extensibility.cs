/*
 * Declares the COM add-in connection interface that Word calls on the starter, plus the two enums
 * passed with its connect and disconnect calls. They are embedded as type identifiers, so the
 * GUIDs must match the COM definitions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Extensibility
{
  [ComImport]
  [Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")]
  [TypeIdentifier]
  public interface IDTExtensibility2
  {
    /// <summary>
    /// DispIds 1 to 5 are the dispatch ids Word calls by; the application and add-in instance
    /// arrive as IDispatch.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(1)]
    void OnConnection([MarshalAs(UnmanagedType.IDispatch), In] object Application, [In] ext_ConnectMode ConnectMode, [MarshalAs(UnmanagedType.IDispatch), In] object AddInInst, [In] ref Array custom);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(2)]
    void OnDisconnection([In] ext_DisconnectMode RemoveMode, [In] ref Array custom);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(3)]
    void OnAddInsUpdate([In] ref Array custom);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(4)]
    void OnStartupComplete([In] ref Array custom);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(5)]
    void OnBeginShutdown([In] ref Array custom);
  }

  [Guid("289E9AF1-4973-11D1-AE81-00A0C90F26F4")]
  [TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_ConnectMode")]
  public enum ext_ConnectMode
  {
    /// <summary>
    /// Member order gives the values: AfterStartup is 0 and Startup is 1. The starter calls
    /// OnStartupComplete itself for every mode except Startup.
    /// </summary>
    ext_cm_AfterStartup,
    ext_cm_Startup,
    ext_cm_External,
    ext_cm_CommandLine,
    ext_cm_Solution,
    ext_cm_UISetup,
  }

  [Guid("289E9AF2-4973-11D1-AE81-00A0C90F26F4")]
  [TypeIdentifier("ac0714f2-3d04-11d1-ae7d-00a0c90f26f4", "Extensibility.ext_DisconnectMode")]
  public enum ext_DisconnectMode
  {
    /// <summary>
    /// HostShutdown is 0; for any other mode the starter calls OnBeginShutdown itself.
    /// </summary>
    ext_dm_HostShutdown,
    ext_dm_UserClosed,
    ext_dm_UISetupComplete,
    ext_dm_SolutionClosed,
  }
}
