using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Data.Repository;
using System;

namespace ObroLor.Backoffice.Example
{
    /// <summary>
    /// Uses the library end to end, on the database that App.config names: registers
    /// two agent types, changes one and prints the list.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            AgenteTipoRepository repositorio = new AgenteTipoRepository();

            AgenteTipos quiosque = new AgenteTipos { Nome = "Quiosque", Situacao = 1 };
            AgenteTipos loterica = new AgenteTipos { Nome = "Lotérica", Situacao = 1 };
            repositorio.Incluir(quiosque);
            repositorio.Incluir(loterica);

            loterica.Nome = "Lotérica credenciada";
            loterica.Situacao = 0;
            repositorio.Alterar(loterica);

            foreach (AgenteTipos agenteTipo in repositorio.Obter())
            {
                Console.WriteLine("{0} - {1} (situação {2})", agenteTipo.AgenteTipo_Id, agenteTipo.Nome, agenteTipo.Situacao);
            }
        }
    }
}
