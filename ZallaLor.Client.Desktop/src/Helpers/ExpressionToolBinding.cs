using Caliburn.Micro;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// An action of the expression tool receives its whole action context through a parameter named Binding
    /// (MessageBinder.SpecialValues["Binding"]).
    /// </summary>
    public class ExpressionToolBinding
    {
        public ActionExecutionContext Binding { get; set; }
    }
}
