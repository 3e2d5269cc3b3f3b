' Stand-in for the interop assembly of msi.dll's automation object: the two IDispatch interfaces
' that ProductService and ProductInfo read. Windows creates the object ("WindowsInstaller.Installer").
' Written in VB.NET because C# can't declare indexed properties.
Imports System.Runtime.InteropServices

Namespace WindowsInstaller

    <ComImport, Guid("000C1090-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface Installer
        <DispId(18)> ReadOnly Property ProductInfo(Product As String, Attribute As String) As String
        <DispId(40)> ReadOnly Property RelatedProducts(UpgradeCode As String) As StringList
    End Interface

    <ComImport, Guid("000C1095-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)>
    Public Interface StringList
        <DispId(0)> Default ReadOnly Property Item(Index As Integer) As String
        <DispId(1)> ReadOnly Property Count As Integer
    End Interface

End Namespace
