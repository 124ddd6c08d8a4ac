// Stand-in for the host program's plugin API (no registry serves it): the host's data that src/
// reads. The host program fills these in; the plugin only reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Resto.Front.Api.Data.Assortment
{
    public enum ProductType
    {
        Goods,
        Dish,
        Modifier,
        Service
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        string Number { get; }
        decimal Price { get; }
        bool IsActive { get; }
        ProductType Type { get; }
        string MeasuringUnitName { get; }
        ITaxCategory TaxCategory { get; }
        IReadOnlyList<IProductTag> ProductTags { get; }
    }

    public interface ITaxCategory
    {
        string Name { get; }
    }

    public interface IProductTag
    {
        IProductTagGroup Group { get; }
        string Value { get; }
    }

    public interface IProductTagGroup
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// Only Id is declared here; the host's IOrder also exposes the order's number, its items and
    /// more.
    /// </summary>
    public interface IOrder
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IRestaurant
    {
        string Name { get; }
        string LegalName { get; }
        ICurrency Currency { get; }
    }

    public interface ICurrency
    {
        string IsoName { get; }
    }

    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface ITerminalSettings
    {
        CultureInfo Culture { get; }
        CultureInfo UICulture { get; }
    }

    public interface IPointOfSale
    {
        Device.ICashRegisterInfo CashRegister { get; }
    }

    public interface ICafeSession
    {
    }
}

namespace Resto.Front.Api.Data.Print
{
    /// <summary>
    /// Receipt markup. It is stored and read back as JSON, the markup as XML text.
    /// </summary>
    [DataContract]
    public class Document
    {
        public XElement Markup { get; set; } = new XElement("doc");

        [DataMember(Name = "Markup")]
        private string MarkupText
        {
            get => Markup?.ToString(SaveOptions.DisableFormatting);
            set => Markup = value == null ? null : XElement.Parse(value);
        }

        public static explicit operator Document(XElement markup) => new Document { Markup = markup };

        public override string ToString() => Markup?.ToString();
    }

    public interface IPrinterRef
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }
}
