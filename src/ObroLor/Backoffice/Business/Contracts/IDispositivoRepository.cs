/*
 * Declares create, change, delete and read of devices; a single device can be read either by its
 * int id or by its Serial text, and the list takes no filter.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Entities;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of DispositivoRepository.
    /// </summary>
    public interface IDispositivoRepository
    {
        void Incluir(Dispositivos dispositivo);
        void Alterar(Dispositivos dispositivo);
        void Excluir(Dispositivos dispositivo);
        IEnumerable<Dispositivos> Obter();
        Dispositivos Obter(int id);
        Dispositivos Obter(string serial);
    }
}
