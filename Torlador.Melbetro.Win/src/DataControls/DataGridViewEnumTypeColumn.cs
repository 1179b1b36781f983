/*
 * A grid column that uses DataGridViewEnumTypeCell cells and carries the enum type those cells
 * read to build their check boxes.
 */
using System;
using System.Windows.Forms;
using Torlador.Melbetro.Core;

namespace Torlador.Melbetro.Win.DataControls
{
    public class DataGridViewEnumTypeColumn : DataGridViewColumn
    {
        private Type _enumType;

        /// <summary>
        /// Each cell reads this in ShowEditControl when its popup opens, so a change takes effect
        /// on the next right click.
        /// </summary>
        public Type EnumType
        {
            get { return _enumType; }
            set { _enumType = value; }
        }



        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DataGridViewEnumTypeCell.
                if (value != null &&!value.GetType().IsAssignableFrom(typeof(DataGridViewEnumTypeCell)))
                {
                    // Thrown when the given cell's type is not one that DataGridViewEnumTypeCell
                    // can be assigned to; a null template skips the check and goes to the base
                    // setter.
                    throw new InvalidCastException("Must  be  a  DataGridViewEnumTypeCell ");
                }
                base.CellTemplate = value;
            }
        }

        public DataGridViewEnumTypeColumn():base(new DataGridViewEnumTypeCell())
        {
        }
        public DataGridViewEnumTypeColumn(Type type) :
            base(new DataGridViewEnumTypeCell())
        {
            _enumType = type;
        }
    }
}
