using System.Collections.Generic;

namespace KarvoniteExample
{
    /// <summary>
    /// The mapped types of the example; KarvoniteExample.kvtmodel maps each of them.
    /// </summary>
    public abstract class Contact
    {
        public string Name { get; set; }
    }

    public class Customer : Contact
    {
        public string City { get; set; }
    }

    public class Supplier : Contact
    {
        public string Phone { get; set; }
    }

    public class Product
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        public Supplier Supplier { get; set; }
    }

    public enum OrderStatus
    {
        Open,
        Shipped
    }

    public class Order
    {
        private List<OrderLine> lines = new List<OrderLine>();

        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public Customer Customer { get; set; }

        /// <summary>
        /// Mapped with PropagateRemove: removing an order removes its lines.
        /// </summary>
        public List<OrderLine> Lines
        {
            get { return lines; }
        }
    }

    public class OrderLine
    {
        public Product Product { get; set; }
        public int Quantity { get; set; }
    }
}
