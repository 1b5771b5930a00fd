namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// A message for the user with its category, as validations and repositories collect them.
    /// </summary>
    public class Msg
    {
        /// <summary>
        /// Creates a message of the given category.
        /// </summary>
        public Msg(string message, MsgCategory categoryOfMsg)
        {
            this.Message = message;
            this.CategoryOfMsg = categoryOfMsg;
        }

        /// <summary>
        /// The text shown to the user.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// How serious the message is.
        /// </summary>
        public MsgCategory CategoryOfMsg { get; set; }
    }
}
