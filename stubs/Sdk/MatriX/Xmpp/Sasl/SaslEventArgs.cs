// Stand-in for Matrix.Xmpp.Sasl.SaslEventArgs (MatriX XMPP client): the argument of OnAuthError, naming the SASL failure.
namespace Matrix.Xmpp.Sasl
{
    public class SaslEventArgs : Matrix.EventArgs
    {
        public SaslEventArgs(string error)
        {
            Error = error;
        }

        public string Error { get; private set; }
    }
}
