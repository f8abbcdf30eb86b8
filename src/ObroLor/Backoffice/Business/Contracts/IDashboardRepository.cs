/*
 * Declares the single read behind the dashboard, which returns the list of device rows shaped as
 * DashboardDispositivoDto.
 */
using System.Collections.Generic;
using ObroLor.Backoffice.Business.Dtos;

namespace ObroLor.Backoffice.Business.Contracts
{
    /// <summary>
    /// Contract of DashboardRepository.
    /// </summary>
    public interface IDashboardRepository
    {
        IEnumerable<DashboardDispositivoDto> DadosDispositivos();
    }
}
