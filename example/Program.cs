using System;
using QRCODE_DAL;

namespace Example
{
    /// <summary>
    /// Lists the pupils of the badge range given as arguments, records each as sent, then prints
    /// the sent list and the mail subject.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (var indiv in DataAccesLayerManager.GetIndividuEligible(int.Parse(args[0]), int.Parse(args[1])))
            {
                Console.WriteLine($"{indiv.NumBadge} {indiv.Nom} {indiv.Prenom}, {indiv.Division}, {indiv.Regime}, {indiv.Responsable} <{indiv.ResponsableMail}>");
                DataAccesLayerManager.AddIndividuQrcodeSended(indiv);
            }
            Console.WriteLine("Already sent:");
            foreach (var sent in DataAccesLayerManager.GetIndividuQrcodeSended())
            {
                Console.WriteLine($"{sent.NumBadge} {sent.Nom} {sent.Prenom} <{sent.ResponsableMail}>");
            }
            Console.WriteLine("Mail subject: " + DataAccesLayerManager.GetMailDefinition().OBJET_MAIL);
        }
    }
}
