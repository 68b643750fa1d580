// Stand-in for the DevExpress error-info interface (DevExpress.XtraEditors.DXErrorProvider), which is not
// served here: an edit form asks an object for the error text of one property through it.
namespace DevExpress.XtraEditors.DXErrorProvider
{
    public class ErrorInfo
    {
        public string ErrorText { get; set; } = string.Empty;
    }

    public interface IDXDataErrorInfo
    {
        void GetPropertyError(string propertyName, ErrorInfo info);
        void GetError(ErrorInfo info);
    }
}
