/*
 * Gathers answers for one picklist. The picklist id is fixed when the message is created, and
 * callers fill the dictionary through AddAnswer.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using System.Collections.Generic;

    public class GetAnsweredQuestionsEvent
    { 
        private readonly string picklistGuid;
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public Dictionary<string, string> Answers => answers;
        public string PicklistGuid => picklistGuid;


        public GetAnsweredQuestionsEvent(string picklistGuid)
        {
            this.picklistGuid = picklistGuid;
        }

        /// <summary>
        /// A repeated key overwrites the earlier answer instead of throwing, as Dictionary.Add
        /// would. A null key still throws.
        /// </summary>
        public void AddAnswer(string key, string value)
        {
            if(answers.ContainsKey(key))
                answers[key] = value;
            else
                answers.Add(key, value);
        }
    }
}
