/*
 * Declares early-bound COM interfaces for the Windows Installer automation objects, matched at run
 * time by GUID through TypeIdentifier type equivalence, with DispId giving each member's dispatch
 * number. Methods have no managed bodies; MethodImpl with InternalCall and MethodCodeType.Runtime
 * leaves the runtime to route each call through COM. A caller gets a Database from
 * Installer.OpenDatabase, a View from Database.OpenView with an SQL query, calls View.Execute,
 * then Fetch to read Record rows, and Close when done.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
#pragma warning disable 1591

namespace WindowsInstaller
{
    [TypeIdentifier("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiOpenDatabaseMode")]
    public enum MsiOpenDatabaseMode
    {
        /// <summary>
        /// ReadOnly through CreateDirect take 0 to 4 from their order, so their position fixes the
        /// value passed to OpenDatabase; PatchFile is pinned at 32.
        /// </summary>
        msiOpenDatabaseModeReadOnly,
        msiOpenDatabaseModeTransact,
        msiOpenDatabaseModeDirect,
        msiOpenDatabaseModeCreate,
        msiOpenDatabaseModeCreateDirect,
        msiOpenDatabaseModePatchFile = 32
    }

    [ComImport, TypeIdentifier, Guid("000C1090-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface Installer
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record CreateRecord([In] int Count);
        /// <summary>
        /// OpenMode is marshaled as a VARIANT, so a boxed MsiOpenDatabaseMode is passed as its
        /// integer value.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Database OpenDatabase([In, MarshalAs(UnmanagedType.BStr)] string DatabasePath, [In, MarshalAs(UnmanagedType.Struct)] object OpenMode);
    }
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("000C109D-0000-0000-C000-000000000046")]
    public interface Database
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        View OpenView([In, MarshalAs(UnmanagedType.BStr)] string Sql);
    }

    [ComImport, Guid("000C109C-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface View
    {
        /// <summary>
        /// Params defaults to null for queries that take no parameters; Execute must run before
        /// Fetch can return rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void Execute([In, MarshalAs(UnmanagedType.Interface)] Record Params = null);
        /// <summary>
        /// Returns the next row as a Record, and null once no rows remain, so read loops stop on
        /// null.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record Fetch();
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Close();
    }


    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("000C1093-0000-0000-C000-000000000046")]
    public interface Record
    {
        [DispId(0)]
        int FieldCount
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        // Properties
        [IndexerName("StringData"), DispId(1)]
        string this[[In] int Field]
        {

            
            // The indexer is exported to COM under the name StringData and reads or writes the
            // field at the given number as a BSTR.
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
