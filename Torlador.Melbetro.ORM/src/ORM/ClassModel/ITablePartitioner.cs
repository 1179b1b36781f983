/*
 * Names the field a table is partitioned on, with a text setting.
 */
namespace Torlador.Melbetro.ORM.ClassModel;
public interface ITablePartitioner
{
    string FieldName { get; set; }
    string Text { get; set; }
}
