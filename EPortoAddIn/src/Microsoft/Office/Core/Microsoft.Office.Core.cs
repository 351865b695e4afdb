using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Core
{
  /// <summary>
  /// An embedded interop interface; the GUID must stay the Office IRibbonControl IID.
  /// </summary>
  [ComImport]
  [Guid("000C0395-0000-0000-C000-000000000046")]
  [TypeIdentifier]
  public interface IRibbonControl
  {
    [DispId(1)]
    string Id
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(1)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }
  }

  /// <summary>
  /// Office finds the ribbon XML through this interface, so its GUID and DispId must not change.
  /// </summary>
  [ComImport]
  [Guid("000C0396-0000-0000-C000-000000000046")]
  [TypeIdentifier]
  public interface IRibbonExtensibility
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetCustomUI([In, MarshalAs(UnmanagedType.BStr)] string RibbonID);
  }

  /// <summary>
  /// The ribbon Office hands to the onLoad callback; Invalidate makes Office ask every get*
  /// callback again. The GUID must stay the Office IRibbonUI IID.
  /// </summary>
  [ComImport]
  [Guid("000C03A7-0000-0000-C000-000000000046")]
  [TypeIdentifier]
  public interface IRibbonUI
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void Invalidate();
  }
}
