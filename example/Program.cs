/*
 * Prints the client's data for each command-line argument, then disposes the client.
 */
using System;

using var client = new WMIClient.WMIClient();
foreach (string name in args)
{
    Console.WriteLine(client.GetData(name));
}
