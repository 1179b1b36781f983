/*
 * Contract for a product's description, stock, brand and category ids, price range with currency,
 * dimensions and weight with their units, instruction link and life-cycle status.
 */
using System;
using Torlador.Melbetro.SAAS;

namespace Torlador.PelroLix.Core
{
    public interface IProduct
    {
        /*IProduct基本描述*/

        String Name { get; set; }
        String SKU { get; set; }
        String UPC { get; set; }
        String ProductUrl { get; set; }
        String Specification { get; set; }

        /*IPurchasable*/
        int Inventory { get; set; }

        long BrandId { get; set; }
        long CategoryId { get; set; }
        long ColorId { get; set; }

        /*IOfferable*/
        decimal HighestPrice { get; set; }
        /// <summary>
        /// HighestPrice and LowestPrice together give a price range in PriceCurrency.
        /// </summary>
        decimal LowestPrice { get; set; }
        CurrencyCode PriceCurrency { get; set; }

        /*IDimension*/
        int Height { get; set; }
        int Width { get; set; }
        int Length { get; set; }
        /// <summary>
        /// Height, Width and Length are integers read in this LengthUnit; Weight likewise uses
        /// WeightUnit.
        /// </summary>
        LengthUnit LengthUnit { get; set; }
        int Weight { get; set; }
        WeightUnit WeightUnit { get; set; }

        String InstructionsUrl { get; set; }

        ProductStatus Status { get; set; }
    }
}
