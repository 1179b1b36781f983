/*
 * Describes one test case: its number, name, description and expected outcome, with subclasses
 * adding the input value passed to the action. The setters return the case itself, so a case can
 * be built in one chained expression and queued with AddCaseData.
 */
namespace Torlador.Melbetro.Test.Models
{
    public class ActionCase
    {
        public string No { get; private set; }
        public string Name { get; private set; }
        public string Description { get; set; }
        public Core.ExpectOut ExpectOutData { get; protected set; } = null;
        /// <summary>
        /// Leaves No, Name and ExpectOutData null; TestAction.Execute uses such a case for its
        /// single run, so that run passes whenever no exception is thrown.
        /// </summary>
        public ActionCase()
        {

        }
        public ActionCase(string no, string name, string description = "", Core.ExpectOut expectOut = null)
        {
            No = no;
            Name = name;
            Description = description;
            ExpectOutData = expectOut;
        }

        public virtual ActionCase SetExpectOutData(Core.ExpectOut expectOut)
        {
            this.ExpectOutData = expectOut;
            return this;
        }
    }
    public class ActionCase<Tin> : ActionCase
    {
        public Tin InData { get; private set; }
        public ActionCase()
        {

        }
        public ActionCase(string no, string name, string description = "", Tin data = default(Tin), Core.ExpectOut expectOut = null) : base(no, name, description, expectOut)
        {
            InData = data;
        }
        public virtual ActionCase<Tin> SetInData(Tin inData)
        {
            this.InData = inData;
            return this;
        }
        public override ActionCase<Tin> SetExpectOutData(Core.ExpectOut expectOut)
        {
            ExpectOutData = expectOut;
            return this;
        }
    }
    public class ActionCase<Tin, TResult> : ActionCase
    {
        public Tin InData { get; private set; }
        public ActionCase()
        {

        }
        /// <summary>
        /// Always builds an ExpectOut&lt;TResult&gt;, so a case made without returnValue expects
        /// the default: null for a string result, 0 for an int.
        /// </summary>
        public ActionCase(string no, string name, string description = "", Tin data = default(Tin), TResult returnValue = default(TResult)) : base(no, name, description, new Core.ExpectOut<TResult>(returnValue))
        {
            InData = data;
        }

        public virtual ActionCase<Tin, TResult> SetInData(Tin inData)
        {
            this.InData = inData;
            return this;
        }

        public override ActionCase<Tin, TResult> SetExpectOutData(Core.ExpectOut expectOut)
        {
            ExpectOutData = expectOut;
            return this;
        }

        /// <summary>
        /// Called with no arguments it sets NoReturn, so any return value passes; a returnValue
        /// given with ThrowException or ReturnNull is stored but never compared.
        /// </summary>
        public ActionCase<Tin, TResult> SetExpectOutData(Core.ExpectOutType outType = Core.ExpectOutType.NoReturn, TResult returnValue = default(TResult))
        {
            ExpectOutData = new Core.ExpectOut<TResult>(outType, returnValue);
            return this;
        }
    }
}
