/*
 * Builds an example library from the model, stores two orders with the customers, supplier,
 * products and lines they refer to, then reopens the library to list contacts and orders, removes
 * order 1 and counts what is left. Each phase uses its own ObjectSpace on the same two files and
 * sets Active true before working and false afterwards. PrintOrder prints one order and its lines
 * for the listing phase.
 */
using System;
using System.Globalization;
using System.IO;
using GalraLio.Karvonite;
using GalraLio.Karvonite.Mapping;

namespace KarvoniteExample
{
    /// <summary>
    /// Opens an object space on the example's model, creates a library beside the model, stores a
    /// few orders, then reopens the library, loads and queries what was stored.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The model file is copied beside the program; another one can be given as argument.
            string modelFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KarvoniteExample.kvtmodel");
            // The library takes the model's path with only the extension swapped, so it always
            // sits beside whichever model file is used.
            string libraryFile = Path.ChangeExtension(modelFile, ObjectSpace.ObjectLibraryExtension);

            ObjectSpace space = new ObjectSpace(modelFile, libraryFile);
            Console.WriteLine("Model classes:");
            foreach (ClassElement classElement in space.Model.Classes)
            {
                Console.WriteLine("  {0} ({1} properties)", classElement.MappedType.FullName, classElement.Properties.Count);
            }

            // Deleting an existing library first makes every run start empty, so the objects
            // listed and counted later come from this run alone.
            if (space.ObjectLibraryExists())
            {
                space.DeleteObjectLibrary();
            }
            space.CreateObjectLibrary();
            Console.WriteLine("Created {0}", Path.GetFileName(space.ConnectionSettings.FileName));

            // Store: adding an order registers everything it refers to.
            space.Active = true;
            Supplier supplier = new Supplier { Name = "Acme Tools", Phone = "555-0100" };
            Product hammer = new Product { Name = "Hammer", Price = 12.5m, Supplier = supplier };
            Product nails = new Product { Name = "Nails (100)", Price = 3.2m, Supplier = supplier };
            Customer ann = new Customer { Name = "Ann", City = "Lyon" };
            Customer bob = new Customer { Name = "Bob", City = "Oslo" };
            Order first = new Order { Number = 1, Customer = ann, Status = OrderStatus.Shipped };
            first.Lines.Add(new OrderLine { Product = hammer, Quantity = 1 });
            first.Lines.Add(new OrderLine { Product = nails, Quantity = 3 });
            Order second = new Order { Number = 2, Customer = bob };
            second.Lines.Add(new OrderLine { Product = nails, Quantity = 10 });
            space.Add(first);
            space.Add(second);
            Console.WriteLine("Added {0} objects; saving.", space.GetChanges().Length);
            space.SaveChanges();
            space.Active = false;

            // Reopen and query.
            space = new ObjectSpace(modelFile, libraryFile);
            space.Active = true;
            space.Load();
            Console.WriteLine("Reopened: {0} objects", space.GetObjectCount());
            Console.WriteLine("Contacts (polymorphic query on Contact):");
            foreach (Contact contact in space.GetObjects(typeof(Contact)))
            {
                // The query names the abstract Contact, so GetType().Name is what tells a Customer
                // from a Supplier in the output.
                Console.WriteLine("  {0} #{1}: {2}", contact.GetType().Name, space.GetObjectId(contact), contact.Name);
            }
            Console.WriteLine("Orders:");
            foreach (Order order in space.GetObjects(typeof(Order)))
            {
                PrintOrder(order);
            }

            // Remove the first order; its lines go with it (PropagateRemove), the products stay.
            foreach (Order order in space.GetObjects(typeof(Order)))
            {
                if (order.Number == 1)
                {
                    space.Remove(order);
                }
            }
            space.SaveChanges();
            space.Active = false;

            // Read access is enough here because this last phase only counts objects and saves
            // nothing.
            space = new ObjectSpace(modelFile, libraryFile, ObjectLibraryAccessMode.Read);
            space.Active = true;
            Console.WriteLine("After removing order 1: {0} orders, {1} lines, {2} products",
                space.GetObjectCount(typeof(Order)), space.GetObjectCount(typeof(OrderLine)), space.GetObjectCount(typeof(Product)));
            space.Active = false;
            return 0;
        }

        private static void PrintOrder(Order order)
        {
            // The int quantity times the decimal price is a decimal product; for order 1 it is 1 ×
            // 12.5 + 3 × 3.2 = 22.1, and for order 2 it is 10 × 3.2 = 32.0.
            decimal total = 0;
            Console.WriteLine("  Order {0} for {1} of {2} ({3})", order.Number, order.Customer.Name, order.Customer.City, order.Status);
            foreach (OrderLine line in order.Lines)
            {
                total += line.Quantity * line.Product.Price;
                // The invariant culture keeps the decimal separator a period, so prices print as
                // 12.5 and 3.2 whatever the machine's culture is.
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "    {0} x {1} at {2} from {3}",
                    line.Quantity, line.Product.Name, line.Product.Price, line.Product.Supplier.Name));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "    total {0}", total));
        }
    }
}
