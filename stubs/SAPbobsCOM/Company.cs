// Stand-in for the DI API's COM interop assembly (SAPbobsCOM), for compiling only. On Windows
// the real interop assembly takes its place. Mono cannot activate COM, so on this machine the
// calls that create the company object throw before any member below is reached.
namespace SAPbobsCOM
{
    public interface Company
    {
        string Server { get; set; }
        bool UseTrusted { get; set; }
        string DbUserName { get; set; }
        string DbPassword { get; set; }
        int DbServerType { get; set; }
        int language { get; set; }
        string CompanyDB { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        bool Connected { get; }
        int Connect();
        void Disconnect();
        void GetLastError(out int errCode, out string errMsg);
        Recordset GetCompanyList();
    }

    public interface Recordset
    {
        bool EoF { get; }
        Fields Fields { get; }
        void MoveNext();
    }

    public interface Fields
    {
        Field Item(object index);
    }

    public interface Field
    {
        object Value { get; }
    }
}
