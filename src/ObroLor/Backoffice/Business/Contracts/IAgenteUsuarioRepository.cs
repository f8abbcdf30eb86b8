/*
 * Declares create, change and delete of agent users, plus reads: all users, one agent's users, or
 * one user by int id, CPF/CNPJ, phone or email text.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of AgenteUsuarioRepository.
    /// </summary>
    public interface IAgenteUsuarioRepository
    {
        void Incluir(AgenteUsuarios usuario);
        void Alterar(AgenteUsuarios usuario);
        void Excluir(AgenteUsuarios usuario);
        IEnumerable<AgenteUsuarios> ObterAll();
        /// <summary>
        /// Takes an int agent id, while AgenteUsuarios.Agente_Id is a decimal.
        /// </summary>
        IEnumerable<AgenteUsuarios> ObterByAgente(int agente_id);
        AgenteUsuarios Obter(int usuario_id);
        AgenteUsuarios ObterByCpfCnpj(string cpfCnpj);
        AgenteUsuarios ObterByCelular(string celular);
        AgenteUsuarios ObterByEmail(string email);
    }
}
